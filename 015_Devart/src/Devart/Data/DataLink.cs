using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.Data
{
  /// <summary>
  /// Binds controls to a table or data set. Synchronized links over the same DataSource and
  /// DataMember share one current row: moving one moves the others, and a link that joins takes
  /// the current row of those already there (so an edit form opened from a list edits the list's
  /// current row).
  /// </summary>
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  public class DataLink : BindingSource
  {
    private static readonly List<DataLink> links = new List<DataLink>();
    private bool synchronized = true;
    private bool moving;
    private object owner;

    public DataLink()
    {
    }

    public DataLink(IContainer container) : base(container)
    {
    }

    /// <summary>The form or control the link belongs to.</summary>
    [Browsable(false)]
    [DefaultValue(null)]
    public object Owner
    {
      get { return owner; }
      set { owner = value; }
    }

    /// <summary>Whether the link shares its position with the other links over its data source.</summary>
    [DefaultValue(true)]
    public bool Synchronized
    {
      get { return synchronized; }
      set { synchronized = value; Join(); }
    }

    /// <summary>Whether the link's edits stay apart from the other links (not synchronized).</summary>
    [Browsable(false)]
    public bool SeparateEditing
    {
      get { return !synchronized; }
      set { Synchronized = !value; }
    }

    private bool SameSource(DataLink other)
    {
      return other != this && other.synchronized && other.DataSource != null && other.DataSource == DataSource && other.DataMember == DataMember;
    }

    private void Join()
    {
      lock (links)
      {
        links.Remove(this);
        if (!synchronized || DataSource == null)
          return;
        links.Add(this);
        foreach (DataLink other in links)
          if (SameSource(other) && other.Position >= 0 && other.Position < Count)
          {
            Move(other.Position);
            break;
          }
      }
    }

    private void Move(int position)
    {
      moving = true;
      try
      {
        Position = position;
      }
      finally
      {
        moving = false;
      }
    }

    protected override void OnDataSourceChanged(EventArgs e)
    {
      base.OnDataSourceChanged(e);
      Join();
    }

    protected override void OnDataMemberChanged(EventArgs e)
    {
      base.OnDataMemberChanged(e);
      Join();
    }

    protected override void OnPositionChanged(EventArgs e)
    {
      base.OnPositionChanged(e);
      if (moving || !synchronized)
        return;
      DataLink[] others;
      lock (links)
        others = links.ToArray();
      foreach (DataLink other in others)
        if (SameSource(other) && other.Count > Position && other.Position != Position)
          other.Move(Position);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        lock (links)
          links.Remove(this);
      base.Dispose(disposing);
    }
  }
}
