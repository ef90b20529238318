// Stand-in for the model designer's Visual Studio layer (Devart.Shell.Vs.*, the shell's modules, messages
// and option pages): option pages show and edit the options of one group of the options service.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Shell.Services;
using Microsoft.VisualStudio.Shell;

namespace Devart.Shell
{
  public static partial class ServiceManager
  {
    public static ModuleManager Modules { get; } = new ModuleManager();
    public static MessageService Messages { get; } = new MessageService();
    public static WindowService Windows { get; } = new WindowService();
  }

  /// <summary>Modules of the shell by id; a module is made on its first load and kept.</summary>
  public class ModuleManager
  {
    readonly Dictionary<Guid, Func<object>> factories = new Dictionary<Guid, Func<object>>
    {
      { Vs.ED.EdOptionsModule.ModuleId, () => new Vs.ED.EdOptionsModule() },
    };
    readonly Dictionary<Guid, object> loaded = new Dictionary<Guid, object>();

    public object LoadModule(Guid id)
    {
      object module;
      if (!loaded.TryGetValue(id, out module))
      {
        Func<object> factory;
        if (!factories.TryGetValue(id, out factory))
          throw new ArgumentException("Module " + id + " is not registered.");
        loaded[id] = module = factory();
      }
      return module;
    }
  }

  public class MessageService
  {
    public void ShowError(IWin32Window owner, Exception ex) => MessageBox.Show(owner, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    public void ShowError(IWin32Window owner, string message, string caption) => MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
  }

  public partial class WindowService
  {
    readonly Dictionary<Guid, IToolWindow> toolWindows = new Dictionary<Guid, IToolWindow>();

    public IWin32Window DialogOwner => Form.ActiveForm;

    /// <summary>Makes a tool window known to the shell under its id.</summary>
    public void RegisterToolWindow(Guid id, IToolWindow window) => toolWindows[id] = window;

    /// <summary>The tool window registered under the id, or null.</summary>
    public IToolWindow FindToolWindow(Guid id)
    {
      IToolWindow window;
      return toolWindows.TryGetValue(id, out window) ? window : null;
    }
  }

  public partial interface IToolWindow
  {
    void Activate();
  }

  /// <summary>A Visual Studio options page that shows the shell's own options control.</summary>
  public class VsDialogPage : DialogPage
  {
    protected object control;
    protected override IWin32Window Window => (IWin32Window)control;

    protected override void OnApply(PageApplyEventArgs e)
    {
      (control as BaseOptionsControl)?.SaveOptions();
      base.OnApply(e);
    }
  }
}

namespace Devart.Shell.Services
{
  public partial class OptionsService
  {
    public IEnumerable<string> GetNames(string page) =>
      values.Keys.Where(k => k.StartsWith(page + ".", StringComparison.Ordinal)).Select(k => k.Substring(page.Length + 1));

    /// <summary>Sets an option; a value of an option whose default is bool must read as a bool.</summary>
    public void SetValue(string page, string name, object value)
    {
      string key = page + "." + name;
      object def;
      if (Defaults.TryGetValue(key, out def) && def is bool && !(value is bool))
      {
        bool b;
        if (!bool.TryParse(Convert.ToString(value), out b))
          throw new FormatException("Option " + name + " takes True or False.");
        value = b;
      }
      values[key] = value;
    }
  }
}

namespace Devart.Shell.Controls
{
  public interface IOptionProvider
  {
    object CreateOptionPage(string pageId);
  }

  /// <summary>Edits the options of one group: a name and a text box per option.</summary>
  public class BaseOptionsControl : UserControl
  {
    readonly string page;
    readonly Dictionary<string, TextBox> boxes = new Dictionary<string, TextBox>();

    public BaseOptionsControl(string page)
    {
      this.page = page;
      var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
      foreach (string name in ServiceManager.Options.GetNames(page))
      {
        var box = new TextBox { Text = Convert.ToString(ServiceManager.Options.GetValue(page, name)), Dock = DockStyle.Fill };
        table.Controls.Add(new Label { Text = name, AutoSize = true });
        table.Controls.Add(box);
        boxes[name] = box;
      }
      Controls.Add(table);
    }

    public string Page => page;

    /// <summary>Throws on the first value its option cannot take.</summary>
    public void ValidateControls()
    {
      var probe = new OptionsService(null);
      foreach (var b in boxes)
        probe.SetValue(page, b.Key, b.Value.Text);
    }

    public void SaveOptions()
    {
      foreach (var b in boxes)
        ServiceManager.Options.SetValue(page, b.Key, b.Value.Text);
    }
  }
}

namespace Devart.Shell.Vs.ED
{
  /// <summary>The module that makes the designer's option pages, one per options group.</summary>
  public class EdOptionsModule : IOptionProvider
  {
    public static readonly Guid ModuleId = new Guid("0A62FB8B-91A2-4e73-B80A-1C517EF24B90");
    public object CreateOptionPage(string pageId) => new BaseOptionsControl(pageId);
  }
}

namespace Devart.Shell
{
  /// <summary>A product of the shell, as error handlers and the update check see it.</summary>
  public partial interface IProductInfo { }

  /// <summary>A product's licence; ValidateLaysense throws when the product may not be used.</summary>
  public partial interface ILaysenseInfo
  {
    void ValidateLaysense(int code);
  }

  /// <summary>Thrown to abort an operation the user cancelled; error handlers keep it quiet.</summary>
  public class OperationAbortException : Exception
  {
    public OperationAbortException() : base("The operation was aborted.") { }
  }

  /// <summary>The parts of an error report a handler may add text to.</summary>
  public enum ErrorReportInfoType { Message, Details }

  /// <summary>Decides, for the shell's error report service, how an exception is shown.</summary>
  public interface IErrorHandler
  {
    void AddErrorReportText(ErrorReportInfoType contentType, System.Text.StringBuilder text, object sender, Exception ex, IProductInfo productInfo);
    IProductInfo GetProductInfo(object sender, Exception ex);
    bool IsFatalException(object sender, Exception ex);
    bool IsMessageException(object sender, Exception ex);
    bool ShouldShowMessageException(object sender, Exception ex);
    bool ShouldSuppressException(object sender, Exception ex);
    bool ShouldTrackMessages(Control control);
    string GetCustomMessage(Exception e);
  }

  /// <summary>A shell window that shows a document.</summary>
  public partial interface IDocumentWindow
  {
    object Document { get; }
  }
}

namespace Devart.Shell.Vs
{
  /// <summary>Gives Visual Studio the command UI and editor type of a document window and handles its keys.</summary>
  public interface IEditorController
  {
    Guid GetCmdUIGuid(IDocumentWindow documentWindow);
    Guid GetEditorTypeGuid(IDocumentWindow documentWindow);
    bool TranslateAccelerator(IDocumentWindow documentWindow, Microsoft.VisualStudio.OLE.Interop.MSG m, out Guid cmdSetId, out uint cmdId);
  }
}

namespace EntityDeveloper.NetShell
{
  /// <summary>A model diagram document of the designer (its editor windows are not rebuilt here).</summary>
  public partial class EdDocument { }

  /// <summary>Opens a scope in which windows are made with the host's DPI awareness.</summary>
  public interface IDpiAwarenessService
  {
    IDisposable EnterDpiScope();
  }
}
