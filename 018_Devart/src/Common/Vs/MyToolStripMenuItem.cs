/*
 * Holds a menu item that runs a DesignerVerb and shows any exception in a message box. It also
 * holds a code-model filter that matches class elements derived from a given base class whose full
 * name equals a given name. Its IsPending flag starts true and turns false once GetProjectItem is
 * called.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using EnvDTE;

namespace Devart.Common.Vs {

  public class MyToolStripMenuItem : ToolStripMenuItem {
    private DesignerVerb verb;

    public MyToolStripMenuItem(DesignerVerb verb) : base(verb.Text) {
      this.verb = verb;
    }

    /// <summary>
    /// base.OnClick is not called, so the item's Click event is not raised; only the verb runs.
    /// </summary>
    protected override void OnClick(EventArgs e) {
      try {
        this.verb.Invoke();
      }
      catch (Exception ex) {
        MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
  }

  internal interface ICodeElementFilter {
    object GetProjectItem(CodeElement element);
    bool Matches(CodeElement element);
    bool IsPending { get; }
  }

  internal class CodeElementFilter : ICodeElementFilter {
    private bool stopWhenFound;
    private string findName;
    private string findBaseClassFullName;

    public CodeElementFilter(string findBaseClassFullName, string findName) {
      this.stopWhenFound = true;
      this.findName = findName;
      this.findBaseClassFullName = findBaseClassFullName;
    }

    /// <summary>
    /// Calling this turns IsPending to false, so it reports that a match has been taken.
    /// </summary>
    public object GetProjectItem(CodeElement element) {
      this.stopWhenFound = false;
      return element.ProjectItem;
    }

    /// <summary>
    /// Only class elements are tested; get_IsDerivedFrom is the accessor for the code model's
    /// IsDerivedFrom property.
    /// </summary>
    public bool MatchesBaseType(CodeElement element) {
      if (element.Kind == vsCMElement.vsCMElementClass) {
        CodeType type = element as CodeType;        
        if (type != null) {
          return type.get_IsDerivedFrom(findBaseClassFullName);
        }
      }
      return false;
    }

    public bool Matches(CodeElement element) {
      // Both checks must pass, and string.Equals compares the full name with case taken into
      // account.
      if (MatchesBaseType(element) && DesignHelpers.FullName(element).Equals(findName))
        return true;
      return false;
    }

    public bool IsPending {
      get { return this.stopWhenFound; }
    }

  }

}
