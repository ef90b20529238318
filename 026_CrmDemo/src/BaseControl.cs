using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data;

namespace CrmDemo {
  /// <summary>
  /// A page or edit panel of the demo over one table of MainForm's data set. dataLink is made
  /// here, before the subclass's InitializeComponent points it at its table; it shares its
  /// current row with the other pages' links over the same table, so an edit panel shows the
  /// row that its list has current.
  /// </summary>
  public class BaseControl : UserControl {
    internal DataLink dataLink;

    public BaseControl() {
      dataLink = new DataLink();
      dataLink.Synchronized = true;
    }

    /// <summary>The data set of MainForm, found by its registered name.</summary>
    protected CrmDemoDataSet MainDataSet {
      get {
        return (CrmDemoDataSet)GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet");
      }
    }

    /// <summary>
    /// An empty text box stands for NULL, as Oracle reads '' as NULL: the row then holds what the
    /// server stores, so the next UPDATE's or DELETE's WHERE (IsNull_ flag, original value) finds
    /// the row. (Mono writes every bound box back on validation, untouched ones too.)
    /// </summary>
    protected override void OnControlAdded(ControlEventArgs e) {
      foreach (Binding binding in e.Control.DataBindings)
        if (binding.PropertyName == "Text")
          binding.Parse += (sender, args) => { if ("".Equals(args.Value)) args.Value = DBNull.Value; };
      base.OnControlAdded(e);
    }

    protected override void Dispose(bool disposing) {
      if (disposing)
        dataLink.Dispose();
      base.Dispose(disposing);
    }
  }
}
