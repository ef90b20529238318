/*
 * Design-time support for OracleQueueTable, in the same shape as the queue designer: four commands
 * (create, read properties, purge, drop) are offered both as verbs and as smart-tag items, and the
 * smart tag also edits Connection, QueueTableName and PayloadTypeName. Every handler shows a wait
 * cursor, opens the connection if it is set and not open, runs the server operation, reports
 * exceptions in a message box, restores the cursor in finally and then calls ComponentChanged.
 * Purge and drop first ask for confirmation.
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
	public class OracleQueueTableDesigner : CRComponentDesigner
	{
		private ComponentEventMonitor Monitor;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Same monitor registration as the other designers, here for OracleQueueTable's own
			// Connection property.
			Monitor = ComponentEventMonitor.RegisterEvent(ccs, typeof(OracleQueueTable), false, new PropertyInfo[] { typeof(OracleQueueTable).GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public) });
			Utils.DesignMode = true;
		}

		/// <summary>
		/// Smart-tag panel for the queue table; each method forwards to the outer designer's
		/// handler, so verbs and smart tag share one code path.
		/// </summary>
		internal class OracleQueueTableActionList : DesignerActionList
		{
			private OracleQueueTableDesigner ownerDesigner;

			public OracleQueueTableActionList(OracleQueueTableDesigner designer)
				: base(designer.Component)
			{
				ownerDesigner = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();

				items.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the queue table"));
				items.Add(new DesignerActionPropertyItem("QueueTableName", "Queue Table Name", "Data", "Name of a queue table to be created"));
				items.Add(new DesignerActionPropertyItem("PayloadTypeName", "Payload Type Name", "Options", "Type of the user data stored"));

				// The method names given here are invoked by reflection on this list, so they must
				// keep matching OnCreate, OnReadProperties, OnPurgeTable and OnDrop.
				items.Add(new DesignerActionMethodItem(this, "OnCreate", capCreate, "", "Create queue table", false));
				items.Add(new DesignerActionMethodItem(this, "OnReadProperties", capReadProperties, "", "Read queue table options", false));
				items.Add(new DesignerActionMethodItem(this, "OnPurgeTable", CapPurge, "", "Purge messages from queue table", false));
				items.Add(new DesignerActionMethodItem(this, "OnDrop", CapDrop, "", "Drop an existing queue table", false));

				return items;
			}

			public void OnCreate()
			{
				ownerDesigner.OnCapCreate(this, EventArgs.Empty);
			}

			public void OnDrop()
			{
				ownerDesigner.OnCapDrop(this, EventArgs.Empty);
			}

			public void OnReadProperties()
			{
				// Refreshing the panel makes it show the options just read from the server.
				ownerDesigner.OnCapReadProperties(this, EventArgs.Empty);
				DesignerActionUIService actionService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
				actionService.Refresh(Component);
			}

			public void OnPurgeTable()
			{
				ownerDesigner.OnCapPurgeQueueTable(this, EventArgs.Empty);
			}

			[TypeConverter, Editor("Devart.Data.Oracle.Design.OracleConnectionEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
			public OracleConnection Connection
			{
				get { return ((OracleQueueTable)Component).Connection; }
				set { TypeDescriptor.GetProperties(Component)["Connection"].SetValue(Component, value); }
			}

			[Editor("Devart.Data.Oracle.Design.OracleQueueTableNameEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
			public string QueueTableName
			{
				get { return ((OracleQueueTable)Component).QueueTableName; }
				set { TypeDescriptor.GetProperties(Component)["QueueTableName"].SetValue(Component, value); }
			}

			/// <summary>
			/// The payload type is kept on the table's Options object, so the setter assigns it
			/// there directly instead of going through the component's property descriptor as the
			/// other two setters do.
			/// </summary>
			[Editor("Devart.Data.Oracle.Design.OracleQueuePayloadTypeEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
			public string PayloadTypeName
			{
				get { return ((OracleQueueTable)Component).Options.PayloadTypeName; }
				set { ((OracleQueueTable)Component).Options.PayloadTypeName = value; }
			}
		}

		/// <summary>
		/// Built on first access and cached.
		/// </summary>
		private DesignerActionListCollection _actionLists;

		public override DesignerActionListCollection ActionLists
		{
			get
			{
				if (_actionLists == null)
				{
					_actionLists = new DesignerActionListCollection();
					_actionLists.Add(new OracleQueueTableActionList(this));
				}
				return _actionLists;
			}
		}

		private const string capCreate = "Create";
		private const string capReadProperties = "Read Properties";
		private const string CapPurge = "Purge";
		private const string CapDrop = "Drop";

		/// <summary>
		/// Verb captions match those used by the smart-tag items.
		/// </summary>
		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb(capCreate, new EventHandler(OnCapCreate)));
			verbs.Add(new DesignerVerb(capReadProperties, new EventHandler(OnCapReadProperties)));
			verbs.Add(new DesignerVerb(CapPurge, new EventHandler(this.OnCapPurgeQueueTable)));
			verbs.Add(new DesignerVerb(CapDrop, new EventHandler(OnCapDrop)));
		}

		private void OnCapCreate(object sender, EventArgs e)
		{
			OracleQueueTable queue = (OracleQueueTable)base.Component;

			System.Windows.Forms.Cursor.Current = SqlCursors.WaitCursor;
			try
			{
				// Opens the connection only when it is set and not open before creating the table.
				if (queue.Connection != null && queue.Connection.State != System.Data.ConnectionState.Open)
					queue.Connection.Open();
				queue.CreateQueueTable();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
			// Reached after success or after a reported failure, but not when an exception escapes
			// the catch.
			base.ComponentChanged();
		}

		private void OnCapDrop(object sender, EventArgs e)
		{
			OracleQueueTable queue = (OracleQueueTable)base.Component;

			System.Windows.Forms.Cursor.Current = SqlCursors.WaitCursor;
			try
			{
				if (queue.Connection != null && queue.Connection.State != System.Data.ConnectionState.Open)
					queue.Connection.Open();
				// The prompt appears only when the connection is open and QueueTableName is not
				// the empty string; a null name also passes this test. Answering No returns from
				// inside the try, so finally still restores the cursor but ComponentChanged is
				// skipped. With no connection or an empty name, DropQueueTable is called without
				// asking.
				if (queue.Connection != null && queue.Connection.State == System.Data.ConnectionState.Open && queue.QueueTableName != string.Empty)
					if (MessageBox.Show("This will delete queue table from Oracle database. Continue?", "dotConnect for Oracle", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						return;
				// Runs after Yes, or with no prompt when the conditions above were not met.
				queue.DropQueueTable();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
			base.ComponentChanged();
		}

		private void OnCapReadProperties(object sender, EventArgs e)
		{
			System.Windows.Forms.Cursor.Current = SqlCursors.WaitCursor;
			try
			{
				// Opens the connection if it is set and not open, then reads the table's options
				// from the server into the component.
				if (((OracleQueueTable)base.Component).Connection != null && ((OracleQueueTable)base.Component).Connection.State != System.Data.ConnectionState.Open)
					((OracleQueueTable)base.Component).Connection.Open();

				((OracleQueueTable)base.Component).ReadQueueTableProperties();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
			// Reports the options just read as a component change.
			base.ComponentChanged();
		}

		private void OnCapPurgeQueueTable(object sender, EventArgs e)
		{
			OracleQueueTable queue = (OracleQueueTable)base.Component;

			System.Windows.Forms.Cursor.Current = SqlCursors.WaitCursor;
			try
			{
				if (queue.Connection != null && queue.Connection.State != System.Data.ConnectionState.Open)
					queue.Connection.Open();
				// Same confirmation rule as drop: asked only with an open connection and a name
				// other than the empty string, and No leaves without ComponentChanged.
				if (queue.Connection != null && queue.Connection.State == System.Data.ConnectionState.Open && queue.QueueTableName != string.Empty)
					if (MessageBox.Show("This will erase all data from the queue table. Continue?", "dotConnect for Oracle", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						return;
				queue.PurgeQueueTable();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
			base.ComponentChanged();
		}
	}
}
