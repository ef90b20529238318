/*
 * Design-time support for Oracle components in the designer: a dialog adds an OraclePackage
 * component, designers watch each component's Connection property, serializers handle that
 * property, field editors split semicolon lists, and a command text frame fills procedure and
 * table lists from Oracle data dictionary views. ShowAddDialog runs the dialog and then acts on
 * whichever radio button is checked. The dialog's Load handler walks the project's EnvDTE code
 * model to find classes whose first base is OraclePackage. The designers and serializers each
 * target the public Connection property declared on their own component type. The command text
 * frame needs an open-able IDbConnection, runs one query chosen by the server type and the
 * useAllObjects flag, and writes one dotted name per row into the caller's list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;

using Devart.Data;
using Devart.Data.Oracle;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design {
  /// <summary>
  /// Modal dialog behind ShowAddDialog: Load fills the combo box from the code model, and the
  /// checked radio button picks one of three creation paths once the dialog closes with OK.
  /// </summary>
  internal class AddOraclePackageForm : Form {
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.RadioButton rbExistingTyped;
    private System.Windows.Forms.Label lbName;
    private System.Windows.Forms.ComboBox cbPackageName;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.RadioButton rbUntyped;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Button btOK;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.RadioButton rbNewTyped;
    private System.Windows.Forms.Label label4;
    /// <summary>
    /// Together with lastSender, records the previous radio button click so that ButtonClick and
    /// btClick can spot a double click. The start values, MinValue and null, keep the very first
    /// click from counting as the second half of one.
    /// </summary>
    private DateTime lastButtonClick = DateTime.MinValue;
    private object lastSender = null;

    private System.ComponentModel.Container components;
    /// <summary>
    /// Designer host passed by ShowAddDialog; Load asks it for the EnvDTE ProjectItem service, so
    /// the host must supply that service before the form is shown.
    /// </summary>
    private System.ComponentModel.Design.IDesignerHost Host;

    public AddOraclePackageForm(IDesignerHost aHost) {
      InitializeComponent();
      Host = aHost;
    }

    protected override void Dispose(bool disposing) {
      if(disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Returns the new component, or null on Cancel, on a refused or failed step, or after starting
    /// the wizard. Branches are tested in order untyped, existing typed, then anything else, which
    /// is the new typed wizard.
    /// </summary>
    public static IComponent ShowAddDialog(IDesignerHost aHost) {
      AddOraclePackageForm tollForm = new AddOraclePackageForm(aHost);
      if(tollForm.ShowDialog() == DialogResult.OK) {
        // Fetched before the branches but used only by the build-and-retry step of the existing
        // typed path.
        EnvDTE.ProjectItem projectItem = (EnvDTE.ProjectItem)(aHost.GetService(typeof(EnvDTE.ProjectItem)));
        if(tollForm.rbUntyped.Checked)
          return aHost.CreateComponent(typeof(OraclePackage));
        else if(tollForm.rbExistingTyped.Checked) {
          // The items are class full names added by FillPackageList. This option is enabled only
          // when Load found at least one, and Load then selects index 0.
          String assemblyQualifiedName = (String)tollForm.cbPackageName.Items[tollForm.cbPackageName.SelectedIndex];
          // The host resolves the name to a Type; a null result leads to offering a full solution
          // build and then resolving again.
          Type type = aHost.GetType(assemblyQualifiedName);
          if(type == null) {
            if(MessageBox.Show("Entire solution is about to be built. Do you wish to continue?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
              projectItem.DTE.Solution.SolutionBuild.Build(true);
              // LastBuildInfo is the count of projects that failed in the last build, so any value
              // above zero aborts and brings up the Output window.
              if(projectItem.DTE.Solution.SolutionBuild.LastBuildInfo > 0) {
                MessageBox.Show("Cannot create component instance. Failed to build solution.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                projectItem.DTE.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                return null;
              }
              type = aHost.GetType(assemblyQualifiedName);
            }
            else {
              return null;
            }
          }
          // Refuses to place an instance of the class being designed onto its own design surface.
          if(type.FullName == aHost.RootComponentClassName) {
            MessageBox.Show("Unable to create component with the same name as a parent component's name.", "dotConnect for Oracle Package Wizard", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return null;
          }
          return aHost.CreateComponent(type);
        }
        else {
          // The new typed path always returns null. The wizard is started only when a project item
          // can be made for the host.
          IIdeProjectItem item = IdeFactory.CreateProjectItem(aHost);
          if(item == null)
            MessageBox.Show("Unable to start wizard. No project selected.", "dotConnect for Oracle Package Wizard", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          else
            Oracle.Wizards.OraclePackWizardLauncherService.ActivatePackageWizard(aHost, item.Project, String.Empty);
          return null;
        }
      }
      else
        return null;
    }

    /// <summary>
    /// Scans code elements recursively, adding each class whose first base is exactly OraclePackage
    /// and descending into namespaces. Classes nested inside classes are not visited. EnvDTE
    /// collections are 1-based, hence i runs from 1 to Count. The empty catch skips an element that
    /// throws, so one bad element does not end the scan.
    /// </summary>
    private void FillPackageList(EnvDTE.CodeElements CodeModel) {
      int iCount = CodeModel.Count;
      for(int i = 1; i <= iCount; i++) {
        try {
          EnvDTE.CodeElement element = CodeModel.Item(i);
          if(element.Kind == EnvDTE.vsCMElement.vsCMElementClass) {
            EnvDTE.CodeClass curClass = (EnvDTE.CodeClass)element;
            // Only the first listed base is compared, so a class that derives from another
            // OraclePackage subclass is not listed.
            if(curClass.Bases.Count > 0 && curClass.Bases.Item(1).FullName == "Devart.Data.Oracle.OraclePackage")
              cbPackageName.Items.Add(curClass.FullName);
          }
          if(element.Kind == EnvDTE.vsCMElement.vsCMElementNamespace) {
            EnvDTE.CodeNamespace curNamespace = (EnvDTE.CodeNamespace)element;
            FillPackageList(curNamespace.Members);
          }
        }
        catch {
        }
      }
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.label11 = new System.Windows.Forms.Label();
      this.rbExistingTyped = new System.Windows.Forms.RadioButton();
      this.lbName = new System.Windows.Forms.Label();
      this.cbPackageName = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.rbNewTyped = new System.Windows.Forms.RadioButton();
      this.label4 = new System.Windows.Forms.Label();
      this.rbUntyped = new System.Windows.Forms.RadioButton();
      this.label5 = new System.Windows.Forms.Label();
      this.btOK = new System.Windows.Forms.Button();
      this.btCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
            
      this.label11.AutoSize = true;
      this.label11.Location = new System.Drawing.Point(8, 8);
      this.label11.Name = "label1";
      this.label11.Size = new System.Drawing.Size(382, 13);
      this.label11.TabIndex = 0;
      this.label11.Text = "Choose a typed or untyped Oracle package component to add to the designer";
      // 
      // rbExistingTyped
      // 
      this.rbExistingTyped.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.rbExistingTyped.Location = new System.Drawing.Point(16, 32);
      this.rbExistingTyped.Name = "rbExistingTyped";
      this.rbExistingTyped.Size = new System.Drawing.Size(168, 24);
      this.rbExistingTyped.TabIndex = 1;
      this.rbExistingTyped.Text = "&Existing typed package";
      this.rbExistingTyped.CheckedChanged += new System.EventHandler(this.rbExistingTyped_CheckedChanged);
      // 
      // lbName
      // 
      this.lbName.AutoSize = true;
      this.lbName.Enabled = false;
      this.lbName.Location = new System.Drawing.Point(32, 60);
      this.lbName.Name = "lbName";
      this.lbName.Size = new System.Drawing.Size(38, 13);
      this.lbName.TabIndex = 2;
      this.lbName.Text = "N&ame:";
      // 
      // cbPackageName
      // 
      this.cbPackageName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbPackageName.Enabled = false;
      this.cbPackageName.Location = new System.Drawing.Point(80, 56);
      this.cbPackageName.Name = "cbPackageName";
      this.cbPackageName.Size = new System.Drawing.Size(272, 21);
      this.cbPackageName.TabIndex = 3;
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(32, 84);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(392, 32);
      this.label3.TabIndex = 4;
      this.label3.Text = "Creates an instance of typed Oracle package class that already exists in your pro" +
        "ject.";
      // 
      // rbNewTyped
      // 
      this.rbNewTyped.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.rbNewTyped.Location = new System.Drawing.Point(16, 120);
      this.rbNewTyped.Name = "rbNewTyped";
      this.rbNewTyped.Size = new System.Drawing.Size(144, 24);
      this.rbNewTyped.TabIndex = 5;
      this.rbNewTyped.Text = "&New typed package";
      this.rbNewTyped.Click += new System.EventHandler(this.btClick);
      // 
      // label4
      // 
      this.label4.Location = new System.Drawing.Point(32, 152);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(408, 32);
      this.label4.TabIndex = 6;
      this.label4.Text = "Launches typed Oracle package generation wizard to generate class and create it\'s" +
        " instance.";
      // 
      // rbUntyped
      // 
      this.rbUntyped.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.rbUntyped.Location = new System.Drawing.Point(16, 208);
      this.rbUntyped.Name = "rbUntyped";
      this.rbUntyped.Size = new System.Drawing.Size(136, 24);
      this.rbUntyped.TabIndex = 7;
      this.rbUntyped.Text = "&Untyped package";
      this.rbUntyped.Click += new System.EventHandler(this.ButtonClick);
      // 
      // label5
      // 
      this.label5.Location = new System.Drawing.Point(32, 240);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(392, 32);
      this.label5.TabIndex = 8;
      this.label5.Text = "Creates an instance of an untyped Oracle package class of type Devart.Data.Oracle" +
        ".OraclePackage.";
      // 
      // btOK
      // 
      this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOK.Location = new System.Drawing.Point(280, 288);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(75, 25);
      this.btOK.TabIndex = 9;
      this.btOK.Text = "OK";
      this.btOK.Click += new System.EventHandler(this.btOK_Click);
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(360, 288);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 25);
      this.btCancel.TabIndex = 10;
      this.btCancel.Text = "Cancel";
      // 
      // OraclePackageTollboxItemForm
      // 
      this.AcceptButton = this.btOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(450, 327);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.rbNewTyped);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.lbName);
      this.Controls.Add(this.label11);
      this.Controls.Add(this.cbPackageName);
      this.Controls.Add(this.rbUntyped);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.rbExistingTyped);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OraclePackageTollboxItemForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Add Oracle package";
      this.Load += new System.EventHandler(this.OraclePackageTollboxItemForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
            
    }
    #endregion

    /// <summary>
    /// Fills the combo box from the containing project's code model, then picks a default choice
    /// that fits what was found.
    /// </summary>
    private void OraclePackageTollboxItemForm_Load(object sender, System.EventArgs e) {
      EnvDTE.ProjectItem projectItem = (EnvDTE.ProjectItem)(Host.GetService(typeof(EnvDTE.ProjectItem)));

      FillPackageList(projectItem.ContainingProject.CodeModel.CodeElements);

      if(cbPackageName.Items.Count > 0) {
        cbPackageName.SelectedIndex = 0;
        // Checking this button raises CheckedChanged, which enables the name label and the combo
        // box.
        rbExistingTyped.Checked = true;
      }
      else {
        // A DropDownList combo can only show text of an existing item, so the style is switched to
        // DropDown to show the placeholder text. The typed option is then disabled and untyped is
        // preselected.
        cbPackageName.DropDownStyle = ComboBoxStyle.DropDown;
        cbPackageName.Text = "No typed packages in project";
        rbExistingTyped.Enabled = false;
        rbUntyped.Checked = true;
      }
    }

    /// <summary>
    /// Enables the name label and the combo box only while the existing typed option is checked. OK
    /// is disabled only when that option is checked with an empty list.
    /// </summary>
    private void rbExistingTyped_CheckedChanged(object sender, System.EventArgs e) {
      this.lbName.Enabled = rbExistingTyped.Checked;
      cbPackageName.Enabled = rbExistingTyped.Checked;
      btOK.Enabled = (!rbExistingTyped.Checked || cbPackageName.Items.Count > 0);
    }

    private void btOK_Click(object sender, System.EventArgs e) {
    }

    private void rbUntyped_Click(object sender, System.EventArgs e) {
      DialogResult = DialogResult.OK;
      Close();
    }

    private void label5_Click(object sender, System.EventArgs e) {
      DialogResult = DialogResult.OK;
      Close();
    }

    /// <summary>
    /// Wired to the untyped radio button. A second click on the same control within the system
    /// double-click time accepts the dialog with OK and closes it. With a 500 ms setting, clicks at
    /// 0 and 300 ms accept, while clicks at 0 and 600 ms do not. The time and sender are updated on
    /// every click.
    /// </summary>
    private void ButtonClick(object sender, System.EventArgs e) {
      DateTime time = DateTime.Now;
      if(this.lastSender == sender) {
        if((time - this.lastButtonClick).TotalMilliseconds <= SystemInformation.DoubleClickTime) {
          label5_Click(sender, e);
        }

      }
      lastButtonClick = time;
      lastSender = sender;
    }

    /// <summary>
    /// Same double-click test for the new typed radio button, using rbUntyped_Click to set OK.
    /// Clicking the button also checks it, so ShowAddDialog takes the wizard path; the branch
    /// depends only on which button is checked.
    /// </summary>
    private void btClick(object sender, System.EventArgs e) {
      DateTime time = DateTime.Now;
      if(this.lastSender == sender) {
        if((time - this.lastButtonClick).TotalMilliseconds <= SystemInformation.DoubleClickTime) {
          this.rbUntyped_Click(sender, e);
        }

      }
      lastButtonClick = time;
      lastSender = sender;
    }
  }
  /// <summary>
  /// Adds a child serializer for the Connection property. DeclaredOnly limits the lookup to a
  /// property declared on OraclePackage itself, not an inherited one.
  /// </summary>
  public class OraclePackageSerializer : ReferenceSerializer {
    protected override void Initialize() {
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)));
    }

    protected override Type GetSerializedType() {
      return typeof(OraclePackage);
    }
  }

  /// <summary>
  /// After base initialization, registers a ComponentEventMonitor on the base class's ccs for
  /// OraclePipe's Connection property and sets the shared Utils.DesignMode flag.
  /// </summary>
  public class OraclePipeDesigner : CRComponentDesigner {
    public override void Initialize(IComponent component) {
      base.Initialize(component);
      monitor = ComponentEventMonitor.RegisterEvent(ccs, typeof(OraclePipe),
        false, new PropertyInfo[]{ typeof(OraclePipe).GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) } );
      Utils.DesignMode = true;
    }

    /// <summary>
    /// Holds the monitor returned by RegisterEvent for the designer's lifetime.
    /// </summary>
    private ComponentEventMonitor monitor;
  }
  public class OraclePipeSerializer : ReferenceSerializer {
    protected override void Initialize() {
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)));
    }

    protected override Type GetSerializedType() {
      return typeof(OraclePipe);
    }
  }

  /// <summary>
  /// Supplies the Oracle editor form, passing itself as service provider, and answers
  /// ConnectionHelperService requests with a new Oracle helper on every call. Other requests go to
  /// the base designer.
  /// </summary>
  public class OracleScriptDesigner : DbScriptDesigner {
    protected override Form CreateForm() {
      return new OracleScriptEditorForm(this);
    }

    protected override object GetService(Type serviceType) {
      if(serviceType == typeof(ConnectionHelperService))
        return new OracleConnectionHelperService(this, null);
      return base.GetService(serviceType);
    }
    public override void Initialize(IComponent component) {
      base.Initialize(component);
      // Same Connection monitoring and DesignMode flag as the pipe and trace designers.
      monitor = ComponentEventMonitor.RegisterEvent(ccs, typeof(OracleScript), false, new PropertyInfo[]{ typeof(OracleScript).GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) } );
      Utils.DesignMode = true;
    }
    private ComponentEventMonitor monitor;

    protected override DbToolsProviderHelper DbToolsProviderHelper {
      get { return OracleDbToolsProviderHelper.Instance; }
    }
  }

  /// <summary>
  /// Script editor form; CreateScript and CopyScript let the base form create and refill an
  /// OracleScript without knowing its type.
  /// </summary>
  internal class OracleScriptEditorForm : DbScriptForm {
    private System.ComponentModel.IContainer components;
    private IServiceProvider serviceProvider;
    public  OracleScriptEditorForm(IServiceProvider serviceProvider) {
      this.serviceProvider = serviceProvider;
      InitializeComponent();
    }
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    protected override DbScript CreateScript() { return new OracleScript(); }
    /// <summary>
    /// Copies the script text and the Connection. Both casts throw unless both scripts are
    /// OracleScript.
    /// </summary>
    protected override void CopyScript(DbScript oldScript, DbScript newScript) {
      newScript.ScriptText = oldScript.ScriptText;
      ((OracleScript)newScript).Connection = ((OracleScript)oldScript).Connection;
    }

    #region Component Designer generated code

    /// <summary>
    /// btOK and btCancel come from the base form and already exist when this runs. With
    /// AcceptButton null, pressing Enter in the editor does not trigger OK.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OracleScriptEditorForm));
      SuspendLayout();
      //
      // btCancel
      //
      this.btCancel.Visible = true;
      //
      // btOK
      //
      this.btOK.Visible = true;
      //
      // OracleScriptEditorForm
      //
      this.AcceptButton = null;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(504, 305);
      this.Text = "OracleScript Editor";
      ResumeLayout(false);
    }
    #endregion
    protected override string GetDbToolsProviderGuid() {
      return OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid;
    }
    /// <summary>
    /// Built from the service provider given to the constructor, which is the designer when the
    /// form comes from OracleScriptDesigner.
    /// </summary>
    protected override ConnectionHelperService CreateConnectionHelperService() {
      return new OracleConnectionHelperService(serviceProvider, null);
    }
  }
  public class OracleScriptSerializer : ReferenceSerializer {
    protected override void Initialize() {
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)));
    }

    protected override Type GetSerializedType() {
      return typeof(OracleScript);
    }
  }

  public class OracleTraceDesigner : CRComponentDesigner {
    public override void Initialize(IComponent component) {
      base.Initialize(component);
      monitor = ComponentEventMonitor.RegisterEvent(ccs, typeof(OracleTrace),
        false, new PropertyInfo[]{ typeof(OracleTrace).GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) } );
      Utils.DesignMode = true;
    }
    private ComponentEventMonitor monitor;
  }
  public class OracleTraceSerializer : ReferenceSerializer {
    protected override void Initialize() {
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)));
    }

    protected override Type GetSerializedType() {
      return typeof(OracleTrace);
    }
  }

  /// <summary>
  /// Licensing dialog set up for the Oracle provider. The constructor fills the base fields, takes
  /// the version from the assembly holding OracleConnection, and calls
  /// ProviderInitializer.Initialize on every construction.
  /// </summary>
  internal class OracleProviderRegistrar : GenericLicensingDialog {
    private static OracleProviderRegistrar instance;

    public OracleProviderRegistrar() {
      componentType = typeof(OracleConnection);
      name = "dotConnect for Oracle";
      shortName = "Oracle";
      productName = "Oracle";
      version = typeof(OracleConnection).Assembly.GetName().Version.ToString();
      label1.Text = name;
      ProviderInitializer.Initialize();
    }

    /// <summary>
    /// Builds a new dialog on each call and shows it through the base InternalShowDialog with the
    /// given DTE.
    /// </summary>
    public static void Register(EnvDTE._DTE dte) {
      OracleProviderRegistrar dialog = new OracleProviderRegistrar();
      dialog.InternalShowDialog(dte);
    }

    override protected string GetLicensingHelpUrl() { return "ms-help://Devart.Data.Oracle/dcOracle/Licensing.html"; }
  }
  /// <summary>
  /// Initial checks come from splitting the builder's semicolon-separated KeyFields. The instance
  /// must be a DbCommandBuilder or the cast throws.
  /// </summary>
  public class OracleCommandBuilderKeyFieldsEditor : CommandBuilderFieldsEditor {
    protected override string[] GetCheckedItems(object instance) {
      return OracleNameHelper.SplitBySemicolon(((DbCommandBuilder)instance).KeyFields);
    }
  }
  public class OracleCommandBuilderUpdatingFieldsEditor : CommandBuilderFieldsEditor {
    protected override string[] GetCheckedItems(object instance) {
      return OracleNameHelper.SplitBySemicolon(((DbCommandBuilder)instance).UpdatingFields);
    }
  }
  /// <summary>
  /// Same as the command builder editors, but reads UpdatingKeyFields from a DbDataTable.
  /// </summary>
  public class OracleDataTableKeyFieldsEditor : DbDataTableFieldsEditor {
    protected override string[] GetCheckedItems(object instance) {
      return OracleNameHelper.SplitBySemicolon(((DbDataTable)instance).UpdatingKeyFields);
    }
  }
  public class OracleDataTableUpdatingFieldsEditor : DbDataTableFieldsEditor {
    protected override string[] GetCheckedItems(object instance) {
      return OracleNameHelper.SplitBySemicolon(((DbDataTable)instance).UpdatingFields);
    }
  }
  internal class OracleCommandTextEditor2 : CommandTextFrame {
    private System.ComponentModel.IContainer components;

    public OracleCommandTextEditor2() {
      InitializeComponent();
    }
    protected override void Dispose(bool disposing) {
      if(disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a list of callable names. The first query reads all_* views across schemas. It unions
    /// three parts: procedures, functions, package and type members that have argument rows, with
    /// the overload number as a ':n' suffix; standalone procedures with no argument rows; and
    /// synonyms that point at procedures or functions.
    /// </summary>
    protected override void LoadProcedureNames(IDbConnection connection, IList list, bool useAllObjects) {
      string procedureQuery = "SELECT DISTINCT(o.owner) as USERNAME,\n" +
        "  decode(o.object_type,'PACKAGE',o.object_name,'TYPE',o.object_name,NULL)\n" +
        "  as PACKAGENAME,\n" +
        "  a.object_name as PROCNAME,\n" +
        "   decode(a.overload,NULL,NULL,':' || a.overload) as OVERLOAD \n" +
        "FROM all_arguments a, all_objects o\n" +
        "WHERE a.object_id = o.object_id\n" +
        "  AND o.object_type IN ('PROCEDURE', 'FUNCTION', 'PACKAGE', 'TYPE')\n" +
        "  AND status != 'INVALID'\n" +
        "UNION\n" +
        "SELECT O.OWNER USERNAME, NULL PACKAGENAME, O.OBJECT_NAME PROCNAME, NULL OVERLOAD\n" +
        "  FROM  sys.all_objects o \n" +
        "  WHERE o.OBJECT_TYPE='PROCEDURE' AND \n" +
        "  NOT EXISTS ( \n" +
        "    SELECT a.OBJECT_ID FROM sys.all_arguments a WHERE a.OWNER=o.OWNER AND a.OBJECT_NAME=o.OBJECT_NAME AND a.OBJECT_ID=o.OBJECT_ID\n" +
        "  )\n" +

        "UNION\n" +
        "select t1.OWNER as USERNAME, null as PACKAGENAME, synonym_name as PROCNAME, null as OVERLOAD FROM  \n" +
        "(select * FROM  sys.all_objects o where \n" +
        "OBJECT_TYPE = 'PROCEDURE' or OBJECT_TYPE = 'FUNCTION') t1, sys.all_synonyms t2 \n" +
        "where t1.object_name = t2.table_name and t2.owner = t1.OWNER\n" +

        "ORDER BY USERNAME, PACKAGENAME, PROCNAME";
      if(!useAllObjects) {
        // With useAllObjects false, the same three parts read the user_* views of the current
        // schema, with USER as the owner column.
        procedureQuery = "SELECT DISTINCT(user) as USERNAME,\n" +
        " decode(o.object_type,'PACKAGE',o.object_name,'TYPE',o.object_name,NULL)\n" +
        "  as PACKAGENAME,\n" +
        "  a.object_name as PROCNAME,\n" +
        "   decode(a.overload,NULL,NULL,':' || a.overload) as OVERLOAD\n" +
        "FROM user_arguments a, user_objects o\n" +
        "WHERE a.object_id = o.object_id\n" +
        "  AND o.object_type IN ('PROCEDURE', 'FUNCTION', 'PACKAGE', 'TYPE')\n" +
        "  AND status != 'INVALID'\n" +
        "UNION\n" +
        "SELECT DISTINCT(user) as USERNAME,\n" +
        "'' PACKAGENAME, O.OBJECT_NAME PROCNAME, NULL OVERLOAD\n" +
        "FROM  sys.user_objects o \n" +
        "WHERE o.OBJECT_TYPE='PROCEDURE' AND \n" +
        "status != 'INVALID' AND\n" +
        "NOT EXISTS ( \n" +
        "  SELECT a.OBJECT_ID FROM sys.user_arguments a WHERE \n" +
        "  a.OBJECT_NAME=o.OBJECT_NAME AND a.OBJECT_ID=o.OBJECT_ID\n" +
        ") \n" +

        "UNION\n" +
        "select DISTINCT(user) as USERNAME, null as PACKAGENAME, synonym_name as PROCNAME, null as OVERLOAD FROM \n" +
        "(select * FROM  sys.user_objects o where \n" +
        "OBJECT_TYPE = 'PROCEDURE' or OBJECT_TYPE = 'FUNCTION') t1, sys.user_synonyms t2 where t1.object_name = t2.table_name \n" +
        "ORDER BY USERNAME, PACKAGENAME, PROCNAME";
      }

      // A null connection leaves the list untouched. Otherwise the list is cleared only after Open
      // succeeds.
      if(connection != null) {
        connection.Open();
        list.Clear();
        using(OracleCommand command = (OracleCommand)connection.CreateCommand()) {
          command.CommandText = procedureQuery;
          OracleDataReader reader = command.ExecuteReader();
          while(reader.Read()) {
            StringBuilder strBuilder = new StringBuilder();
            // Joins owner, package and procedure with dots, then appends the overload suffix. For
            // SCOTT, PKG, DO_IT and ':2', with no quoting needed, the result is
            // "scott.pkg.do_it:2". An empty package name adds nothing, dot included.
            strBuilder = AppendName(AppendName(AppendName(strBuilder, reader.GetString(0), true), reader.GetString(1), true), reader.GetString(2), false);
            strBuilder.Append(reader.GetString(3));
            list.Add(strBuilder.ToString());
          }
          reader.Close();
        }
      }
    }
    /// <summary>
    /// Returns the same builder. A null or empty name adds nothing. A name that needs quoting is
    /// wrapped in double quotes and keeps its case; any other name is lowercased. appendDot adds
    /// the separator after the name.
    /// </summary>
    static private StringBuilder AppendName(StringBuilder textBuilder, string name, bool appendDot) {
      if(name == null || name == string.Empty)
        return textBuilder;
      if(OracleNameHelper.IsIdentifierQuotingRequired(name)) {
        textBuilder.Append('"');
        textBuilder.Append(name);
        textBuilder.Append('"');
      }
      else
        textBuilder.Append(name.ToLower());
      if(appendDot)
        textBuilder.Append('.');
      return textBuilder;
    }

    /// <summary>
    /// Uses the database tools SQL editor when a designer exists and the service for the Oracle
    /// provider guid is available, passing the command's connection or null. Otherwise falls back
    /// to the base plain text box.
    /// </summary>
    public override System.Windows.Forms.Control CreateEditor(){
      string dbToolsProviderGuid = OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid;
      if(this.designer != null && DatabaseTools.IsServiceAvailable(this.designer, dbToolsProviderGuid)) {
        return DatabaseTools.CreateSqlEditor2(this.command == null ? null : this.command.Connection, this.designer, dbToolsProviderGuid);
      }
      return base.CreateTextBox();
    }

    /// <summary>
    /// A null connection returns without clearing the list. The query is chosen by server type and
    /// useAllObjects, and every row becomes one owner-qualified or bare name.
    /// </summary>
    protected override void FillTables(IDbConnection connection, IList list, bool useAllObjects) {
      OracleConnection con = (OracleConnection)connection;
      if(con != null)
        con.Open();
      else
        return;
      string tableQuery;
      if(con.ServerType == OracleServerType.Oracle) {
        if(useAllObjects) {
          // Owners equal to the current schema are decoded to '', so those names show unqualified,
          // and NULLS FIRST sorts them first. The nested and iot_name filters drop nested tables
          // and index-organized overflow segments. Views and synonyms of tables and views are
          // unioned in.
          tableQuery = "SELECT DECODE(Owner, SYS_CONTEXT ('USERENV', 'CURRENT_SCHEMA'), '', Owner) UserName, t1.Name " +
            "FROM ( SELECT o.Owner, o.Object_Name Name FROM sys.all_objects o, sys.all_all_tables t " +
            "WHERE o.object_name = t.table_name AND o.owner = t.owner AND t.nested = 'NO' AND " +
            "t.iot_name IS NULL AND Object_Type IN ('TABLE', 'VIEW') UNION " +
            "SELECT Owner, Object_Name Name FROM all_Objects WHERE Object_Type IN ('VIEW') UNION " +
            "select t1.OWNER as USERNAME, synonym_name as NAME FROM  " +
            "(select * FROM  sys.all_objects o where Object_Type IN ('TABLE', 'VIEW')) t1, sys.all_synonyms t2 " +
            "where t1.object_name = t2.table_name and t2.owner = t1.OWNER ) t1 ORDER BY 1 NULLS FIRST, 2";
        }
        else {
          // Current-schema variant: every owner column is '', so all names come out unqualified.
          tableQuery = "select * from ( SELECT '' UserName, o.Object_Name Name  FROM sys.user_objects o, sys.user_all_tables t " +
            "WHERE o.object_name = t.table_name AND t.nested = 'NO' AND " +
            "t.iot_name IS NULL AND Object_Type in ('TABLE', 'VIEW') UNION " +
            "SELECT '' UserName, Object_Name Name FROM User_Objects WHERE Object_Type in ('VIEW') UNION " +
            "select '' as USERNAME, synonym_name as NAME FROM (select * FROM  sys.user_objects o where " +
            "Object_Type IN ('TABLE', 'VIEW')) t1, sys.user_synonyms t2 " +
            "where t1.object_name = t2.table_name ) t1 ORDER BY 1 NULLS FIRST, 2";
        }
      }
      else
      { // Personal edition
        // Non-Oracle server types read SYS.TABLES and SYS.VIEWS. Without useAllObjects, each part
        // keeps only rows whose right-trimmed owner equals USER.
        tableQuery = "SELECT t.TBLOWNER Owner, t.TBLNAME Name FROM SYS.TABLES t ";
        if(!useAllObjects)
          tableQuery += "WHERE RTRIM(t.TBLOWNER) = USER ";
        tableQuery += "UNION " +
                      "SELECT v.OWNER Owner, v.NAME Name FROM SYS.VIEWS v ";
        if(!useAllObjects)
          tableQuery += "WHERE RTRIM(v.OWNER) = USER ";
        tableQuery += "ORDER BY 1, 2";

      }
      OracleCommand command = new OracleCommand(tableQuery);
      command.Connection = con;
      OracleDataReader reader = command.ExecuteReader();

      list.Clear();
      while(reader.Read()) {
        StringBuilder strBuilder = new StringBuilder();
        // A null or empty owner yields the bare name; otherwise the owner is prefixed, so HR and
        // EMPLOYEES give "hr.employees" when neither needs quoting.
        if(reader.IsDBNull(0) || reader.GetString(0) == "")
          strBuilder = AppendName(strBuilder, reader.GetString(1), false);
        else
          strBuilder = AppendName(AppendName(strBuilder, reader.GetString(0), true), reader.GetString(1), false);
        list.Add(strBuilder);
      }
      reader.Close();
    }

    /// <summary>
    /// Built from the frame's designer as service provider, which can be null when no designer is
    /// set.
    /// </summary>
    protected override Devart.Common.Design.ConnectionHelperService CreateConnectionHelperService() {
      return new OracleConnectionHelperService(this.designer, null);
    }

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }
  }
}
