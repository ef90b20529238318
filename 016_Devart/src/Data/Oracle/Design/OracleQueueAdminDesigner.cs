/*
 * Gives OracleQueueAdmin design-time support. The same six queue operations are offered both as
 * designer verbs and as smart-tag methods, and both routes end in the AQ*_Clicked handlers. Each
 * handler shows a wait cursor and opens the component's Connection if it is not open. It then
 * calls the queue operation, shows any exception in a message box, restores the cursor and calls
 * ComponentChanged. The smart tag also exposes Connection, QueueName and QueueTableName, writing
 * them through TypeDescriptor; the connection is opened as needed and never closed here.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Data;

using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  public class OracleQueueAdminDesigner : CRComponentDesigner
  {
    private ComponentEventMonitor monitor;

    /// <summary>
    /// Smart-tag list bound to the designer's component; each method forwards to the matching
    /// designer handler with EventArgs.Empty.
    /// </summary>
    internal class OracleQueueAdminActionList : System.ComponentModel.Design.DesignerActionList
    {
      OracleQueueAdminDesigner designer;

      public OracleQueueAdminActionList(OracleQueueAdminDesigner designer)
        : base(designer.Component)
      {
        this.designer = designer;
      }

      public override DesignerActionItemCollection GetSortedActionItems()
      {
        // Item order here is the smart-tag display order, and method names given as strings must
        // match public methods of this class because they are looked up by name.
        return new DesignerActionItemCollection() {
          new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the queue"),
          new DesignerActionPropertyItem("QueueName", "Queue Name", "Data", "Name of the queue"),
          new DesignerActionPropertyItem("QueueTableName", "Queue Table Name", "Data", "Name of the queue table that contain the queue"),
          new DesignerActionMethodItem(this, "OnCreate", "Create Queue", "", "Create queue", false),
          new DesignerActionMethodItem(this, "OnReadProperties", "Read Properties", "", "Read queue options", false),
          new DesignerActionMethodItem(this, "OnStartQueue", "Start Queue", "", "Enable the specified queue for enqueuing and dequeuing", false),
          new DesignerActionMethodItem(this, "OnStopQueue", "Stop Queue", "", "Disable enqueuing and dequeuing on the specified queue", false),
          new DesignerActionMethodItem(this, "OnDrop", "Drop Queue", "", "Drop an existing queue", false),
          new DesignerActionMethodItem(this, "OnSubscribers", "Subscribers...", "", "Invoke Subscribers Editor dialog", false) };
      }

      public void OnCreate()
      {
        designer.AQ_Clicked(this, EventArgs.Empty);
      }

      public void OnDrop()
      {
        designer.AQ1_Clicked(this, EventArgs.Empty);
      }

      public void OnReadProperties()
      {
        // After the properties are read, the smart tag is refreshed so the panel shows the new
        // values.
        designer.AQ2_Clicked(this, EventArgs.Empty);
        ((DesignerActionUIService)GetService(typeof(DesignerActionUIService))).Refresh(Component);
      }

      public void OnStartQueue()
      {
        designer.AQ3_Clicked(this, EventArgs.Empty);
      }

      public void OnStopQueue()
      {
        designer.AQ4_Clicked(this, EventArgs.Empty);
      }

      public void OnSubscribers()
      {
        designer.AQ5_Clicked(this, EventArgs.Empty);
      }

      [
      Editor("Devart.Data.Oracle.Design.OracleConnectionEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing"),
      TypeConverter(typeof(Devart.Common.Design.OnlyComponentDropDownConverter))]
      public OracleConnection Connection 
      {
        // Getters read the component directly; only the setters go through TypeDescriptor.
        get { return ((OracleQueueAdmin)Component).Connection; }
        // Setting through the property descriptor instead of directly lets the designer record the
        // change for undo and serialization.
        set { TypeDescriptor.GetProperties(Component)["Connection"].SetValue(Component, value); }
      }

      [
      Editor("Devart.Data.Oracle.Design.OracleQueueTableNameEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
      public string QueueTableName 
      {
        get { return ((OracleQueueAdmin)Component).QueueTableName; }
        set { TypeDescriptor.GetProperties(Component)["QueueTableName"].SetValue(Component, value); }
      }

      [
      Editor("Devart.Data.Oracle.Design.OracleQueueNameEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
      public string QueueName 
      {
        get { return ((OracleQueueAdmin)Component).QueueName; }
        set { TypeDescriptor.GetProperties(Component)["QueueName"].SetValue(Component, value); }
      }
    }

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);

      // DeclaredOnly means a Connection inherited from a base class would not be found, and null
      // would be passed in the array.
      monitor = ComponentEventMonitor.RegisterEvent(this.ccs, typeof(OracleQueueAdmin), false, 
        new System.Reflection.PropertyInfo[] { typeof(OracleQueueAdmin).GetProperty("Connection", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly) }
      );

      // Set on every Initialize and never reset in this class.
      Utils.DesignMode = true;
    }

    /// <summary>
    /// These are the verb captions; the digit suffixes match the handler names, not the display
    /// order.
    /// </summary>
    const string queDescription = "Create Queue";
    const string queDescription2 = "Read Properties";
    const string queDescription3 = "Start Queue";
    const string queDescription4 = "Stop Queue";
    const string queDescription1 = "Drop Queue";
    const string queDescription5 = "Subscribers...";

    /// <summary>
    /// Verbs appear in the order added, so Drop Queue comes after Stop Queue despite its lower
    /// suffix.
    /// </summary>
    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      verbs.Add(new DesignerVerb(queDescription, new EventHandler(AQ_Clicked)));
      verbs.Add(new DesignerVerb(queDescription2, new EventHandler(AQ2_Clicked)));
      verbs.Add(new DesignerVerb(queDescription3, new EventHandler(AQ3_Clicked)));
      verbs.Add(new DesignerVerb(queDescription4, new EventHandler(AQ4_Clicked)));
      verbs.Add(new DesignerVerb(queDescription1, new EventHandler(AQ1_Clicked)));
      verbs.Add(new DesignerVerb(queDescription5, new EventHandler(AQ5_Clicked)));
    }

    private void AQ_Clicked(object sender, System.EventArgs e)
    {
      OracleQueueAdmin aq = (OracleQueueAdmin)this.Component;

      // Cursor.Current is restored in finally, so the wait cursor ends even when the operation
      // throws.
      Cursor.Current = SqlCursors.WaitCursor;
      try
      {
        // Only a closed connection is opened; when Connection is null, CreateQueue is still
        // called.
        if (aq.Connection != null && aq.Connection.State != ConnectionState.Open)
          aq.Connection.Open();
        aq.CreateQueue();
      }
      catch (Exception ex)
      {
        // Only the exception message is shown; the stack trace and inner exceptions are not
        // displayed.
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK,MessageBoxIcon.Error);
      }
      finally
      {
        System.Windows.Forms.Cursor.Current = Cursors.Default;
      }
    
      // Runs after both success and a caught failure, so the designer is told the component
      // changed either way.
      this.ComponentChanged();
    }

    private void AQ1_Clicked(object sender, System.EventArgs e)
    {
      OracleQueueAdmin aq = (OracleQueueAdmin)this.Component;

      Cursor.Current = SqlCursors.WaitCursor;
      try
      {
        if (aq.Connection != null && aq.Connection.State != ConnectionState.Open)
          aq.Connection.Open();

        // Confirmation is asked only when a connection is open and QueueName is non-empty;
        // otherwise DropQueue runs without asking. Answering No returns from inside try, so
        // finally resets the cursor but ComponentChanged is skipped.
        if (aq.Connection != null && aq.Connection.State == ConnectionState.Open && aq.QueueName != string.Empty && 
          MessageBox.Show("This will delete queue from Oracle database. Continue?", "dotConnect for Oracle",
          MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
          return;
        
        // Reached when the user confirmed, or when no confirmation was asked.
        aq.DropQueue();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK,MessageBoxIcon.Error);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }

      this.ComponentChanged();
    }

    private void AQ2_Clicked(object sender, System.EventArgs e)
    {
      Cursor.Current = SqlCursors.WaitCursor;

      try
      {
        if (((OracleQueueAdmin)this.Component).Connection != null && ((OracleQueueAdmin)this.Component).Connection.State != ConnectionState.Open)
          ((OracleQueueAdmin)this.Component).Connection.Open();

        ((OracleQueueAdmin)this.Component).ReadQueueProperties();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
      
      this.ComponentChanged();
    }

    private void AQ3_Clicked(object sender, System.EventArgs e)
    {
      OracleQueueAdmin aq = (OracleQueueAdmin)this.Component;

      Cursor.Current = SqlCursors.WaitCursor;

      try
      {
        if (aq.Connection != null && aq.Connection.State != ConnectionState.Open)
          aq.Connection.Open();

        aq.StartQueue();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
      
      this.ComponentChanged();
    }

    private void AQ4_Clicked(object sender, System.EventArgs e)
    {
      OracleQueueAdmin aq = (OracleQueueAdmin)this.Component;

      Cursor.Current = SqlCursors.WaitCursor;

      try
      {
        if (aq.Connection != null && aq.Connection.State != ConnectionState.Open)
          aq.Connection.Open();

        aq.StopQueue();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
      
      this.ComponentChanged();
    }

    private void AQ5_Clicked(object sender, System.EventArgs e)
    {
      Cursor.Current = SqlCursors.WaitCursor;

      try
      {
        // Both checks return early, so finally restores the cursor but ComponentChanged is not
        // called.
        if (((OracleQueueAdmin)this.Component).Connection == null)
        {
          MessageBox.Show("Connection property has not been initialized.", "dotConnect for Oracle", 
            MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        // Only an empty string is rejected here; a null QueueName passes this check.
        if (((OracleQueueAdmin)this.Component).QueueName == "")
        {
          MessageBox.Show("QueueName property must be specified.", "dotConnect for Oracle", 
            MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }

        // The editor's constructor opens the connection if needed, and the editor makes subscriber
        // changes directly on the component.
        QueueSubscribersEditor editor = new QueueSubscribersEditor((OracleQueueAdmin)this.Component);
        // ShowInTaskbar false keeps the modal editor from adding its own taskbar button.
        editor.ShowInTaskbar = false;
        // ShowDialog blocks until the editor closes; its result is not inspected, so
        // ComponentChanged follows however the editor was closed.
        editor.ShowDialog();
        IUIService iUIService = (IUIService)this.GetService(typeof(IUIService));
        if (iUIService != null)
          UnsafeNativeMethods.SetParent(editor.Handle, iUIService.GetDialogOwnerWindow().Handle);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }

      this.ComponentChanged();
    }

    public override DesignerActionListCollection ActionLists
    {
      get
      {
        // The collection is built once per designer and reused, so later requests get the same
        // action list instance.
        if (_actionLists == null)
        {
          _actionLists = new DesignerActionListCollection();
          _actionLists.Add(new OracleQueueAdminActionList(this));
        }

        return _actionLists;
      }
    }

    /// <summary>
    /// Filled lazily by ActionLists; null until first requested.
    /// </summary>
    private DesignerActionListCollection _actionLists;
  }
}
