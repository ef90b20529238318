/*
 * Design-time support for OracleQueue: the designer offers three commands (read properties, start
 * queue, stop queue) both as designer verbs and as smart-tag items, and the smart tag also edits
 * Connection, QueueName and PayloadTypeName. The nested action list only forwards to the
 * designer's private handlers, so both menus run the same code. Each handler shows a wait cursor,
 * opens the connection if it is set and not open, runs the operation, shows any exception in a
 * message box and restores the cursor in finally. Only the read handler then calls
 * ComponentChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Web.UI.Design;
using System.Data;
using Microsoft.Win32;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	public class OracleQueueDesigner : CRComponentDesigner
	{
		private ComponentEventMonitor Monitor;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Watches the queue's Connection property, as the alerter designer does; the monitor
			// is held in a field for the designer's lifetime.
			Monitor = ComponentEventMonitor.RegisterEvent(ccs, typeof(OracleQueue), false, new PropertyInfo[] { typeof(OracleQueue).GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public) });
			Utils.DesignMode = true;
		}

		/// <summary>
		/// Smart-tag panel for the queue; its properties read from and write to the component, and
		/// its methods call the outer designer's handlers.
		/// </summary>
		internal class OracleQueueActionList : DesignerActionList
		{
			private OracleQueueDesigner ownerDesigner;

			public OracleQueueActionList(OracleQueueDesigner designer)
				: base(designer.Component)
			{
				ownerDesigner = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();

				// The first argument of each property item must match a public property of this
				// list, since the designer framework looks it up by name.
				items.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the queue"));
				items.Add(new DesignerActionPropertyItem("QueueName", "Queue Name", "Data", "Name of the queue"));
				items.Add(new DesignerActionPropertyItem("PayloadTypeName", "Payload Type Name", "Options", "Type of the user data stored"));

				// Method items name methods of this list that the framework invokes by reflection,
				// so renaming OnReadProperties, OnStartQueue or OnStopQueue breaks the smart tag.
				items.Add(new DesignerActionMethodItem(this, "OnReadProperties", capReadProperties, "", "Read queue properties", false));
				items.Add(new DesignerActionMethodItem(this, "OnStartQueue", CapStartQueue, "", "Enable the specified queue for enqueuing and dequeuing", false));
				items.Add(new DesignerActionMethodItem(this, "OnStopQueue", CapStopQueue, "", "Disable enqueuing and dequeuing on the specified queue", false));

				return items;
			}

			public void OnReadProperties()
			{
				// The panel is refreshed afterwards so its property rows show the values just read
				// from the server.
				ownerDesigner.OnCapReadProperties(this, EventArgs.Empty);
				DesignerActionUIService actionService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
				actionService.Refresh(Component);
			}

			public void OnStartQueue()
			{
				ownerDesigner.OnCapStartQueue(this, EventArgs.Empty);
			}

			public void OnStopQueue()
			{
				ownerDesigner.OnCapStopQueue(this, EventArgs.Empty);
			}

			/// <summary>
			/// Setters go through the component's property descriptor, which in a designer raises
			/// the change notifications and undo support that a direct assignment would skip.
			/// </summary>
			[TypeConverter, Editor("Devart.Data.Oracle.Design.OracleConnectionEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
			public OracleConnection Connection
			{
				get { return ((OracleQueue)Component).Connection; }
				set { TypeDescriptor.GetProperties(Component)["Connection"].SetValue(Component, value); }
			}

			[Editor("Devart.Data.Oracle.Design.OracleQueueNameEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
			public string QueueName
			{
				get { return ((OracleQueue)Component).QueueName; }
				set { TypeDescriptor.GetProperties(Component)["QueueName"].SetValue(Component, value); }
			}

			[Editor("Devart.Data.Oracle.Design.OracleQueuePayloadTypeEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
			public string PayloadTypeName
			{
				get { return ((OracleQueue)Component).PayloadTypeName; }
				set { TypeDescriptor.GetProperties(Component)["PayloadTypeName"].SetValue(Component, value); }
			}
		}

		/// <summary>
		/// Built on first access and cached for later calls.
		/// </summary>
		private DesignerActionListCollection _actionLists;

		public override DesignerActionListCollection ActionLists
		{
			get
			{
				if (_actionLists == null)
				{
					_actionLists = new DesignerActionListCollection();
					_actionLists.Add(new OracleQueueActionList(this));
				}
				return _actionLists;
			}
		}

		/// <summary>
		/// Captions shared by the verbs and the smart-tag method items.
		/// </summary>
		private const string capReadProperties = "Read Properties";
		private const string CapStartQueue = "Start Queue";
		private const string CapStopQueue = "Stop Queue";

		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb(capReadProperties, new EventHandler(OnCapReadProperties)));
			verbs.Add(new DesignerVerb(CapStartQueue, new EventHandler(this.OnCapStartQueue)));
			verbs.Add(new DesignerVerb(CapStopQueue, new EventHandler(this.OnCapStopQueue)));
		}

		private void OnCapReadProperties(object sender, EventArgs e)
		{
			System.Windows.Forms.Cursor.Current = SqlCursors.WaitCursor;
			try
			{
				// Opens the connection only when one is set and not open; with no connection
				// ReadPayloadTypeName still runs, and any exception it throws is shown below.
				if (((OracleQueue)base.Component).Connection != null && ((OracleQueue)base.Component).Connection.State != System.Data.ConnectionState.Open)
					((OracleQueue)base.Component).Connection.Open();

				((OracleQueue)base.Component).ReadPayloadTypeName();

				// Finding the payload array type is best effort: it is skipped for RAW payloads,
				// and any failure is swallowed, so the payload type already read stays even when
				// the array type cannot be found.
				try	//to find queuearraytype
				{
					if (((OracleQueue)base.Component).PayloadTypeName != "RAW")
						((OracleQueue)base.Component).PayloadArrayTypeName = ((OracleQueue)base.Component).FindPayloadArrayType();
				}
				catch
				{
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
			// Outside the try, so it runs after a failure as well as after success.
			base.ComponentChanged();
		}

		private void OnCapStartQueue(object sender, EventArgs e)
		{
			OracleQueue oracleQueue = ((OracleQueue)base.Component);
			// Built before the try from the queue's current name and connection, so an exception
			// here is not shown in the message box.
			OracleQueueAdmin oracleQueueAdmin = new OracleQueueAdmin(oracleQueue.QueueName, oracleQueue.Connection);
			
			System.Windows.Forms.Cursor.Current = SqlCursors.WaitCursor;
			try
			{
				if (oracleQueueAdmin.Connection != null && oracleQueueAdmin.Connection.State != System.Data.ConnectionState.Open)
					oracleQueueAdmin.Connection.Open();
				// No ComponentChanged follows, as no component property is set by starting or
				// stopping.
				oracleQueueAdmin.StartQueue();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
		}

		private void OnCapStopQueue(object sender, EventArgs e)
		{
			OracleQueue oracleQueue = ((OracleQueue)base.Component);
			OracleQueueAdmin oracleQueueAdmin = new OracleQueueAdmin(oracleQueue.QueueName, oracleQueue.Connection);

			System.Windows.Forms.Cursor.Current = SqlCursors.WaitCursor;
			try
			{
				if (oracleQueueAdmin.Connection != null && oracleQueueAdmin.Connection.State != System.Data.ConnectionState.Open)
					oracleQueueAdmin.Connection.Open();
				oracleQueueAdmin.StopQueue();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
		}
	}
}
