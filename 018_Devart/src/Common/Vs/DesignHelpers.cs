/*
 * Static helpers for the Visual Studio designer. They walk a project's EnvDTE code model with a
 * caller's ICodeElementFilter, open project items and build unique component names. They also
 * split PARENT expressions, pick toolbox images and show or hide frames through the package's
 * shell services. The only shared state is the lazily created DPI scope provider.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using Devart.Common.Design;
using Devart.Data.Vs;

namespace Devart.Common.Vs {
  // 015 holds a namespace Devart.Common.Devart, which would hide the root Devart here.
  using Devart = global::Devart;
  internal class DesignHelpers {
    [DllImport("user32.DLL")] private static extern IntPtr SendMessage(IntPtr hWnd, int msg, uint wParam, uint lParam);

    /// <summary>
    /// Set by the first GetUpdateScope call, so a null provider on older Visual Studio versions is
    /// cached and detection runs once.
    /// </summary>
    static bool initialized;

    static IDpiScopeProvider scopeProvider;

    public static IDpiScopeProvider GetUpdateScope() {
      if (!initialized) {
        if ((int) Devart.Common.Design.DesignHelpers.DetectVsVersion() >= 10)
          scopeProvider = new DpiAwareScopeProvider();
        initialized = true;
      }
      return scopeProvider;
    }

    /// <summary>
    /// Uses the .NET form of the name from CodeModel2 when the conversion succeeds. A failed or
    /// empty conversion falls back to FullName, and a null element gives an empty string.
    /// </summary>
    internal static string FullName(CodeElement codeElement) {
      string str = string.Empty;
      if (codeElement != null) {
        if ((codeElement.ProjectItem != null) && (codeElement.ProjectItem.ContainingProject != null)) {
          EnvDTE80.CodeModel2 codeModel2 = codeElement.ProjectItem.ContainingProject.CodeModel as EnvDTE80.CodeModel2;
          if ((codeModel2 != null)) {
            try {
              str = codeModel2.DotNetNameFromLanguageSpecific(codeElement.FullName);
            }
            catch {}
          }
        }
        if(str.Equals(string.Empty))
          str = codeElement.FullName;
      }
      return str;
    }

    /// <summary>
    /// Walks the tree depth-first, searching each item's code elements before its child items, and
    /// stops as soon as IsPending turns false. FileNotFoundException skips an item and its
    /// children, while any other exception silently ends the walk. Returns the list passed in, with
    /// matches appended.
    /// </summary>
    internal static ArrayList FindProjectItems(ProjectItems projectItems, ArrayList arrayList, ICodeElementFilter serachMethod) {
      try {
        // EnvDTE collections are 1-based, hence 1 to Count inclusive.
        for (int i = 1; i <= projectItems.Count; i++) {
          ProjectItem projectItem = projectItems.Item(i);
          FileCodeModel fileCodeModel = null;
          try {
            fileCodeModel = projectItem.FileCodeModel;
          }
          catch(System.IO.FileNotFoundException) {
            continue;
          }
          if (fileCodeModel != null) {
            CodeElements codeElements = fileCodeModel.CodeElements;
            if (codeElements != null) {
              CollectFromCodeElements(codeElements, arrayList, serachMethod);
              if (!serachMethod.IsPending)
                return arrayList;
            }
          }
          ProjectItems subProjectItems = projectItem.ProjectItems;
          if(subProjectItems != null) {
            FindProjectItems(subProjectItems, arrayList, serachMethod);
            if(!serachMethod.IsPending)
              return arrayList;
          }
        }
      }
      catch {}
      return arrayList;
    }

    /// <summary>
    /// Descends only into namespace members, so types nested inside classes are never visited.
    /// </summary>
    internal static void CollectFromCodeElements(CodeElements codeElements, ArrayList arrayList, ICodeElementFilter serachMethod) {
      for (int i = 1; i <= codeElements.Count; i++) {
        CodeElement ce = codeElements.Item(i);
        if(ce != null && serachMethod.Matches(ce)) {
          arrayList.Add(serachMethod.GetProjectItem(ce));
          if(!serachMethod.IsPending)
            return;
        }
        CodeElements codeElementChildren = null;
        try {
          if (ce is CodeNamespace)
            codeElementChildren = ((CodeNamespace) ce).Members;
        }
        catch {}
        if ((codeElementChildren != null)) {
          CollectFromCodeElements(codeElementChildren, arrayList, serachMethod);
          if (!serachMethod.IsPending)
            return;
        }
      }
    }

    internal static void OpenProjectItem(ProjectItem projectItem, string viewKind) {
      if (projectItem != null) {
        // An item already open in the requested view is just activated; otherwise it is opened and
        // focused, and open failures are ignored.
        if(projectItem.Document != null && projectItem.IsOpen[viewKind]) {
          projectItem.Document.Activate();
        }
        else {
          try {
            Window window = projectItem.Open(viewKind);
            if(window != null)
              window.SetFocus();
          }
          catch {}
        }
      }
    }

    /// <summary>
    /// Null or empty input returns "_" without any lookup. For example, "order id" in a C# project
    /// becomes "Order_id", and if that name is taken, "Order_id1", "Order_id2" and so on are tried.
    /// </summary>
    internal static string GetUniqueName(IDesignerHost changeService, string suggested) {
      int index = 0;
      object component;

      if (((suggested != null) && (suggested.Length > 0))) {
        // A leading digit gets an underscore prefix, so "2col" becomes "_2col"; any other
        // character that is not a letter, digit or underscore becomes "_".
        if (char.IsNumber(suggested[0])) {
          suggested = "_" + suggested;
        }
        string str = "";
        for (index = 0; index < suggested.Length; index++) {
          if (!(char.IsLetter(suggested[index]) || (suggested[index]=='_') || char.IsNumber(suggested[index]))) {
            str += "_";
          }
          else {
            str += suggested[index].ToString();
          }
        }
        suggested = str;
      }
      else {
        return "_";
      }
 
      component = null;
      index = 0;

      IIdeProject project;
      IDesignerHost host;
      string targetName;
      // The project is consulted only for its language, which decides the case of the first
      // character.
      VsIdeProject.GetCurrentProject(DataSetManagerControl.Ide, out host, out project, out targetName);

      if ((project.Language == DotNetLanguage.VB) || (project.Language == DotNetLanguage.CS)) {// C# and VB.Net
        suggested = char.ToUpper(suggested[0]).ToString() + suggested.Substring(1, suggested.Length - 1);
      }
      else {
        suggested = char.ToLower(suggested[0]).ToString() + suggested.Substring(1, suggested.Length - 1);
      }

      // Index 0 tests the bare name, and the loop stops at the first name with no component in the
      // host's container.
      while (true) {
        if (index == 0) {
          component = changeService.Container.Components[suggested];
        }
        else {
          component = changeService.Container.Components[suggested + index.ToString()];
        }
        if (component == null) break;
        index++;
      }
      if (index == 0) {
        return suggested;
      }
     
      return suggested + index.ToString();
    }

    /// <summary>
    /// Accepts only "PARENT.Name" or "PARENT(Filter).Name", matching PARENT in any case, and the
    /// name must be followed by an Invalid token. For "Parent(Rel1).Total", xyz is "Total" and
    /// filter is "Rel1". Any other shape sets both outputs to null.
    /// </summary>
    internal static void ParseParentExpression(string kind, out string xyz, out string filter) {
      Lexer lexer = new Lexer(kind, LexerBehavior.FullTokenWithoutQuote);
      lexer.IdentQuoteBegin = "[";
      lexer.IdentQuoteEnd = "]";
      lexer.StringQuote = "'";
      filter = null;
      if (lexer.GetNextToken().Value.ToString().ToUpper() == "PARENT") {
        if (lexer.GetNextToken().ToString() == ".") {
          if (lexer.GetNextToken().Type == TokenType.Name) {
            xyz = lexer.Current.ToString();
            if (lexer.GetNextToken().Type == TokenType.Invalid) {
              return;
            }
          }
        }
        else {
          if (lexer.Current.ToString() == "(" && lexer.GetNextToken().Type == TokenType.Name) {
            filter = lexer.Current.ToString();
            if (lexer.GetNextToken().ToString() == ")" && lexer.GetNextToken().ToString() == "." && lexer.GetNextToken().Type == TokenType.Name) {
              xyz = lexer.Current.ToString();
              if (lexer.GetNextToken().Type == TokenType.Invalid) {
                return;
              }
            }
          }
        }
      }
      xyz = null;
      filter = null;
    }

    /// <summary>
    /// Prefers the toolbox item's bitmap. Otherwise it loads the None.bmp resource under this
    /// assembly's base name with white made transparent, or returns null if that resource is
    /// absent.
    /// </summary>
    public static Bitmap GetControlImage(Type type) {
      System.Drawing.Design.ToolboxItem toolboxItem = null;
      if (type != null) {
        try {
          toolboxItem = System.Drawing.Design.ToolboxService.GetToolboxItem(type);
        }
        catch (NotImplementedException) {} // Mono's System.Design has no GetToolboxItem: the fallback image is used
      }
      if (toolboxItem != null) {
        return toolboxItem.Bitmap;
      }

      System.Reflection.Assembly assem = typeof(DataSetManagerControl).Assembly;
      string that = Devart.Common.Design.DesignHelpers.GetAssemblyBaseName(assem);
      System.IO.Stream resourceImage = assem.GetManifestResourceStream(that + ".Resources.None.bmp");
      if(resourceImage != null) {
        Bitmap b2 = new Bitmap(resourceImage);
        b2.MakeTransparent(System.Drawing.Color.White);
        return b2;
      }

      return null;
    }

    /// <summary>
    /// Shows the frame the selection monitor reports as the current document frame, if there is
    /// one.
    /// </summary>
    public static void ShowToolWindow() {
      object windowFrame = null;
      ((IVsMonitorSelection)DevartDataProviderPackage.Instance.GetVsService(typeof(IVsMonitorSelection))).GetCurrentElementValue((uint)VSConstants.VSSELELEMID.SEID_DocumentFrame, out windowFrame);
      if(windowFrame is IVsWindowFrame)
        ((IVsWindowFrame)windowFrame).Show();
    }

    /// <summary>
    /// Matches frames by persistence slot GUID, which is why callers pass the pane type's Guid.
    /// Hiding only affects floating frames, and a missing package, shell or matching frame makes
    /// the call a no-op.
    /// </summary>
    public static void SetToolWindowVisible(Guid windowGuid, bool show) {
      if(DevartDataProviderPackage.Instance == null)
        return;
      IVsUIShell shell = (IVsUIShell)DevartDataProviderPackage.Instance.GetVsService(typeof(SVsUIShell));
      if(shell == null)
        return;
      IEnumWindowFrames frames;
      shell.GetToolWindowEnum(out frames);
      frames.Reset();
      IVsWindowFrame[] frame = new IVsWindowFrame[1];
      uint numReturned;
      Guid g;
      while(frames.Next(1, frame, out numReturned) == VSConstants.S_OK && numReturned == 1) {
        frame[0].GetGuidProperty((int)__VSFPROPID.VSFPROPID_GuidPersistenceSlot, out g);
        if(g == windowGuid) {
          object val;
          frame[0].GetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, out val);
          if(show) {
            frame[0].Show();
            return;
          }
          if((VSFRAMEMODE)val == VSFRAMEMODE.VSFM_Float || (VSFRAMEMODE)val == VSFRAMEMODE.VSFM_FloatOnly)
            frame[0].Hide();
          return;
        }
      }
    }

    /// <summary>
    /// Only nodes with a created handle are touched. The structure is copied into fixed-size
    /// unmanaged memory, sent to the tree view, and freed even if SendMessage throws.
    /// </summary>
    public static void SetExpandable(TreeNode node, bool enable) {
      if(node != null && node.Handle != IntPtr.Zero) {
        TreeViewItemEx updown;
        updown.Mask = 0x00000040;
        updown.ItemHandle = node.Handle;
        updown.IntegralHeight = enable ? 1 : 0;
        updown.ImageIndex = 0;
        updown.SelectedImageIndex = 0;
        updown.ChildCount = 0;
        updown.LParam = 0;
        updown.Text = "";
        updown.State = 0;
        updown.StateMask = 0;

        int cb = 40;
        IntPtr lpUpDown = System.Runtime.InteropServices.Marshal.AllocHGlobal(cb);
        System.Runtime.InteropServices.Marshal.StructureToPtr(updown, lpUpDown, false);
        try {
          SendMessage(node.TreeView.Handle, 0x110D, 0, (uint) lpUpDown.ToInt32());
        }
        finally {
          System.Runtime.InteropServices.Marshal.FreeHGlobal(lpUpDown);
        }
      }
    }

    /// <summary>
    /// Field order is the unmanaged layout because structs marshal sequentially by default, and
    /// Text is passed as an ANSI string pointer.
    /// </summary>
    private struct TreeViewItemEx {
      public uint Mask;
      public IntPtr ItemHandle;
      public uint State;
      public uint StateMask;
      [MarshalAs(UnmanagedType.LPStr)]
      public string Text;
      public int ImageIndex;
      public int SelectedImageIndex;
      public int ChildCount;
      public int IntegralHeight;
      public int LParam;
    }
  }
}
