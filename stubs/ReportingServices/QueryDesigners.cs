// Stand-in for the Report Designer's query designer base and the BI hosts' query designer interface
// (Microsoft.ReportingServices.QueryDesigners, Visual Studio's Report Designer, not served): the host
// hands the designer the dataset's command, asks it to initialize, and the base opens the text query
// designer or the stored-procedure designer. Here the base records which designer it opened and the
// command it holds. IQueryDesigner is what a BI host calls on a designer (019's DbQueryDesigner).
using Microsoft.ReportingServices.DataProcessing;

namespace Microsoft.ReportingServices.QueryDesigners.Extensions
{
  /// <summary>The designer the base shows for a command.</summary>
  public enum QueryDesignerKind
  {
    None,
    Text,
    StoredProcedure
  }

  public abstract class VDTQueryDesigner
  {
    /// <summary>The dataset command being edited; set by the host before InitializeQueryDesigner.</summary>
    protected IDbCommand m_command;

    public IDbCommand Command
    {
      get { return m_command; }
      set { m_command = value; }
    }

    /// <summary>The designer opened by the last initialization.</summary>
    public QueryDesignerKind ActiveDesigner { get; private set; }

    /// <summary>The text the opened designer shows.</summary>
    public string QueryText { get; private set; }

    public abstract bool InitializeQueryDesigner();

    /// <summary>Opens the graphical/text query designer on the command text.</summary>
    protected bool InitQueryDesigner()
    {
      return Open(QueryDesignerKind.Text);
    }

    /// <summary>Opens the stored-procedure designer, which edits the procedure name and its parameters.</summary>
    protected bool InitializeStoredProcQueryDesigner()
    {
      return Open(QueryDesignerKind.StoredProcedure);
    }

    private bool Open(QueryDesignerKind kind)
    {
      if (m_command == null)
        return false;
      ActiveDesigner = kind;
      QueryText = m_command.CommandText ?? string.Empty;
      return true;
    }
  }
}

namespace Microsoft.ReportingServices.QueryDesigners
{
  using System;
  using System.Windows.Forms;
  using Microsoft.ReportingServices.DataProcessing;

  public class EnableEventArgs : EventArgs
  {
    public EnableEventArgs(bool enable) { Enable = enable; }
    public bool Enable { get; private set; }
  }

  public delegate void EnableEventHandler(object sender, EnableEventArgs e);

  /// <summary>
  /// A query designer the BI host shows for a data source: the host sets the connection, command
  /// and its services, initializes it, places QueryDesigner and ToolBar in its window, tells it of
  /// activation, and reads Command back when the user is done.
  /// </summary>
  public interface IQueryDesigner
  {
    event EnableEventHandler EnableAltDesignerChanged;
    IDbCommand Command { get; set; }
    IDbConnection Connection { set; }
    IServiceProvider ServiceProvider { set; }
    Control QueryDesigner { get; }
    Control ToolBar { get; }
    bool InitializeQueryDesigner();
    void OnActivateView();
    void OnDeactivateView();
  }
}
