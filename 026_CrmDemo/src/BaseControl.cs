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

    protected override void Dispose(bool disposing) {
      if (disposing)
        dataLink.Dispose();
      base.Dispose(disposing);
    }
  }
}
