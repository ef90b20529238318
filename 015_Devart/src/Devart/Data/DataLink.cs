using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.Data
{
  /// <summary>
  /// Binds controls to a table or data set. Synchronized links over the same table share one
  /// current row: moving one moves the others, and a link that joins takes the current row of
  /// those already there (so an edit panel opened from a list edits the list's current row). A
  /// synchronized link with a DataMember (a relation) lists the child rows of that shared current
  /// row. A link that joins (bound inside BeginInit/EndInit) follows the shared row until it has
  /// taken it, and it keeps the filter of the view that the links share. Only links whose owner is
  /// on a shown form (or is no control) move together.
  /// </summary>
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  public class DataLink : BindingSource, IListSource
  {
    private static readonly List<DataLink> links = new List<DataLink>();
    private bool synchronized;
    private bool moving;
    private bool rerouting;
    private bool joining;
    private object source;
    private object owner;
    private string name = string.Empty;

    public DataLink()
    {
      ((ISupportInitializeNotification)this).Initialized += delegate { joining = false; Join(); };
    }

    public DataLink(IContainer container) : base(container)
    {
      ((ISupportInitializeNotification)this).Initialized += delegate { joining = false; Join(); };
    }

    /// <summary>The component name of the link: its site's name when sited.</summary>
    [Browsable(false)]
    public string Name
    {
      get { return Site != null ? Site.Name : name; }
      set { name = value ?? string.Empty; }
    }

    /// <summary>The form or control the link belongs to.</summary>
    [Browsable(false)]
    [DefaultValue(null)]
    public object Owner
    {
      get { return owner; }
      set { owner = value; Join(); }
    }

    /// <summary>Whether the link shares its current row with the other synchronized links over its table.</summary>
    [DefaultValue(false)]
    public bool Synchronized
    {
      get { return synchronized; }
      set { synchronized = value; Join(); }
    }

    /// <summary>Whether the link keeps a current row of its own (not synchronized).</summary>
    [Browsable(false)]
    public bool SeparateEditing
    {
      get { return !synchronized; }
      set { Synchronized = !value; }
    }

    private bool IsMaster(DataLink other)
    {
      return other != this && other.synchronized && other.source != null && other.source == source && string.IsNullOrEmpty(other.DataMember);
    }

    /// <summary>Whether the owner, where it is a control, is on a shown form: the link of a closed dialog or a removed page keeps its row.</summary>
    private bool Shown
    {
      get
      {
        Control control = owner as Control;
        Form form = control != null ? control.FindForm() : null;
        return control == null || (form != null && form.Visible);
      }
    }

    /// <summary>The master link over the same table, one of the same owner first, else a shown one.</summary>
    private DataLink FindMaster()
    {
      DataLink found = null;
      foreach (DataLink other in links)
        if (IsMaster(other) && (other.owner == owner || other.Shown) && (found == null || (other.owner == owner && found.owner != owner)))
          found = other;
      return found;
    }

    private void Join()
    {
      lock (links)
      {
        links.Remove(this);
        if (!synchronized || source == null)
          return;
        links.Add(this);
        DataLink master = FindMaster();
        if (master == null)
          return;
        if (!string.IsNullOrEmpty(DataMember))
        {
          // Chained to the master, the relation lists the children of the master's current row.
          if (DataSource != master)
          {
            rerouting = true;
            try
            {
              string member = DataMember;
              DataSource = master;
              DataMember = member;
            }
            finally
            {
              rerouting = false;
            }
          }
        }
        else
        {
          // The links list one view: a joining link takes its filter, so binding leaves the rows listed as they are.
          if (joining && master.SupportsFiltering)
            Filter = ((IBindingListView)master.List).Filter;
          if (master.Position >= 0 && master.Position < Count)
            Move(master.Position);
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
      if (rerouting)
        return;
      source = DataSource;
      joining = !((ISupportInitializeNotification)this).IsInitialized;
      Join();
    }

    /// <summary>A reset list (bound late, refilled) takes the shared current row again.</summary>
    protected override void OnListChanged(ListChangedEventArgs e)
    {
      base.OnListChanged(e);
      if (e.ListChangedType != ListChangedType.Reset || moving || !synchronized || !string.IsNullOrEmpty(DataMember))
        return;
      DataLink master;
      lock (links)
        master = FindMaster();
      if (master != null && master.Position >= 0 && master.Position < Count && master.Position != Position)
        Move(master.Position);
    }

    protected override void OnPositionChanged(EventArgs e)
    {
      base.OnPositionChanged(e);
      if (moving || joining || !synchronized || !string.IsNullOrEmpty(DataMember))
        return;
      DataLink[] others;
      lock (links)
        others = links.ToArray();
      foreach (DataLink other in others)
        if (other.IsMaster(this) && other.Shown && string.IsNullOrEmpty(other.DataMember) && other.Count > Position && other.Position != Position)
          other.Move(Position);
    }

    /// <summary>The new row becomes the current one (Mono's BindingSource leaves the position where it was).</summary>
    public override object AddNew()
    {
      object row = base.AddNew();
      int index = IndexOf(row);
      if (index >= 0 && index != Position)
        Position = index;
      return row;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        lock (links)
          links.Remove(this);
      base.Dispose(disposing);
    }

    // The designers bind to a link as a list source: the link itself is the list.
    bool IListSource.ContainsListCollection
    {
      get { return false; }
    }

    System.Collections.IList IListSource.GetList()
    {
      return this;
    }
  }
}
