using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>
  /// The Add Connection panel: each box edits the connection property of its name as it is typed.
  /// </summary>
  internal class OracleConnectionUIControl : DataConnectionUIControl
  {
    private static readonly string[] propertyNames = { "Server", "Port", "Sid", "User", "Password" };
    private readonly TextBox[] boxes = new TextBox[propertyNames.Length];
    private bool loading;

    public OracleConnectionUIControl()
    {
      Size = new Size(320, propertyNames.Length * 28 + 4);
      for (int i = 0; i < propertyNames.Length; i++)
      {
        Label label = new Label();
        label.Text = (propertyNames[i] == "User" ? "User Id" : propertyNames[i]) + ":";
        label.SetBounds(0, i * 28 + 7, 90, 20);
        TextBox box = new TextBox();
        box.SetBounds(96, i * 28 + 4, 220, 20);
        box.Tag = propertyNames[i];
        if (propertyNames[i] == "Password")
          box.UseSystemPasswordChar = true;
        box.TextChanged += new EventHandler(BoxTextChanged);
        boxes[i] = box;
        Controls.Add(label);
        Controls.Add(box);
      }
    }

    public override void LoadProperties()
    {
      loading = true;
      try
      {
        foreach (TextBox box in boxes)
        {
          object value = ConnectionProperties[(string)box.Tag];
          box.Text = value == null ? string.Empty : value.ToString();
        }
      }
      finally
      {
        loading = false;
      }
    }

    private void BoxTextChanged(object sender, EventArgs e)
    {
      if (loading || ConnectionProperties == null)
        return;
      TextBox box = (TextBox)sender;
      ConnectionProperties[(string)box.Tag] = box.Text.Length == 0 ? null : box.Text;
    }
  }
}
