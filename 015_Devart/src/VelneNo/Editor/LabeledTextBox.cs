/*
 * Single-line input row with a bold caption and an underlined, link-coloured label in front, all
 * on the current-line background colour. The constructor builds the three child controls, and
 * LayoutControls places them left to right: caption, then label, then the text box filling the
 * remaining width. Line feed, carriage return and Escape characters are swallowed so they never
 * reach the text box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
  [DesignTimeVisible(false), ToolboxItem(false)]
  internal class LabeledTextBox : UserControl
  {
    private TextBox edit;
    private Label caption;
    private Label label;
    private IGraphicsContext canvas;

    public LabeledTextBox()
    {
      canvas = new GdiRenderer();
      this.Height = Font.Height;
      edit = new TextBox();
      edit.Multiline = false;
      edit.Parent = this;
      edit.BorderStyle = BorderStyle.None;
      edit.Top = 0;
      edit.KeyPress += new KeyPressEventHandler(HandleKeyPress);

      label = new Label();
      label.Parent = this;
      label.Font = new Font(UnderlinedLabel.Font, FontStyle.Underline);
      label.Top = 0;
      label.AutoSize = true;
      label.ForeColor = EditorDefaults.LinkColor;

      caption = new Label();
      caption.Parent = this;
      caption.Font = new Font(caption.Font, FontStyle.Bold);
      caption.Top = 0;
      caption.AutoSize = true;

      this.BackColor = EditorDefaults.CurrentLineColor;
      edit.BackColor = EditorDefaults.CurrentLineColor;
      caption.BackColor = EditorDefaults.CurrentLineColor;
      label.BackColor = EditorDefaults.CurrentLineColor;

      LayoutControls();
    }

    protected void HandleKeyPress(object sender, KeyPressEventArgs e)
    {
      e.Handled = (e.KeyChar == '\n') || (e.KeyChar == '\r') || (e.KeyChar == 27 /* Escape */);
    }

    protected internal void LayoutControls()
    {
      canvas.Font = label.Font;
      // The label is AutoSize, so it can be wider than its measured text; half the difference is
      // treated as padding, and the text box overlaps the label by that amount.
      int offset = Math.Max((label.Width - canvas.MeasureText(label.Text)) / 2, 0);
      int w = caption.Width + label.Width - offset;
      Rectangle r = ClientRectangle;
      int width = r.Width;
      // The caption sits at 0 when everything fits; otherwise it shifts left by the overflow plus
      // 2, so width 100 and content 120 give -22.
      caption.Left = Math.Min(width - 2 - w, 0);
      label.Left = caption.Left + caption.Width;
      edit.Left = label.Left + label.Width - offset;
      edit.Width = width - edit.Left;
    }


    // Properties
    public TextBox InputBox
    {
      get { return edit; }
    }

    public Label BoldLabel
    {
      get { return caption; }
    }

    public Label UnderlinedLabel
    {
      get { return label; }
    }
  }
}
