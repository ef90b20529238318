/*
 * Shows the Oracle object types available to the connection in a checkable tree so the user can
 * pick types, and attributes within them, for wrapper class generation. On activation the page
 * opens a connection from the wizard, fills the owner combo and lists the current user's types.
 * Each type node loads its attributes from the data dictionary the first time it is expanded. Type
 * lists are cached in sorted lists held by the wizard, one for the single-owner mode and one for
 * all owners. Check marks are native state images (unchecked, checked, mixed) written through a
 * nested SendMessage helper. Moving forward stores the checked types in the wizard's generator
 * info, and the next activation reads that info back to restore the checks.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Data.Common;
using System.Collections;

using Devart.Common.Design.WizardBase;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Wizards;
using System.Data;

namespace Devart.Data.Oracle.Wizards
{
    /// <summary>
    /// Wizard page whose state lives in tvObjects: root nodes are object types and child nodes are
    /// their attributes, each tagged with an ObjectTypeInfo.
    /// </summary>
    internal class ObjectSelectionPage : InteriorPage
    {
        private Label label2;
        private Label label3;
        private RadioButton rbAll;
        private RadioButton rbUser;
        private IContainer components;
        /// <summary>
        /// Created and opened in OnActivate, then used by the type query and by the lazy attribute
        /// queries on expand.
        /// </summary>
        private OracleConnection connection;
        private PictureBox pictureBox1;
        private  TreeView tvObjects;
        private ComboBox cbUsers;
        private const int INDX_COLUMN = 0;
        private ImageList imageList;
        private ImageList ilTree;
        private const int INDX_CLS = 1;
        /// <summary>
        /// Session user name from SELECT USER, used as the default owner in the combo.
        /// </summary>
        private string current_user = "";

        public ObjectSelectionPage(Wizard wizard) : base(wizard)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Makes imageList the tree's state image list, so its four pictures are the check
            // images chosen by the NodeCheckState index the helper writes; ilTree still supplies
            // the node icons (0 for types, 1 for attributes).
            NativeTreeHelper.SetImageList(this.tvObjects, this.imageList);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing) 
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer layout; rbUser starts checked, so single-owner mode is the default, and the
        /// tree, radio buttons and combo are wired to the handlers below.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectSelectionPage));
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.rbAll = new System.Windows.Forms.RadioButton();
			this.rbUser = new System.Windows.Forms.RadioButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.tvObjects = new System.Windows.Forms.TreeView();
			this.ilTree = new System.Windows.Forms.ImageList(this.components);
			this.cbUsers = new System.Windows.Forms.ComboBox();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.pnHeader.SuspendLayout();
			this.pnPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pnHeader
			// 
			this.pnHeader.Controls.Add(this.pictureBox1);
			this.pnHeader.Controls.SetChildIndex(this.pictureBox1, 0);
			this.pnHeader.Controls.SetChildIndex(this.lbHeaderTitle, 0);
			this.pnHeader.Controls.SetChildIndex(this.lbHeaderSubtitle, 0);
			// 
			// pnPage
			// 
			this.pnPage.Controls.Add(this.cbUsers);
			this.pnPage.Controls.Add(this.tvObjects);
			this.pnPage.Controls.Add(this.label3);
			this.pnPage.Controls.Add(this.label2);
			this.pnPage.Controls.Add(this.rbAll);
			this.pnPage.Controls.Add(this.rbUser);
			// 
			// lbHeaderTitle
			// 
			this.lbHeaderTitle.Size = new System.Drawing.Size(116, 13);
			this.lbHeaderTitle.Text = "Choose Oracle type";
			//
			// lbHeaderSubtitle
			//
            this.lbHeaderSubtitle.Size = new System.Drawing.Size(358, 32);
			this.lbHeaderSubtitle.Text = "From list below choose Oracle types to create wrapper class for.";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(92, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "&Available Objects:";
			// 
			// label3
			// 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.label3.Location = new System.Drawing.Point(288, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(164, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "What Oracle types to show?";
			// 
			// rbAll
			// 
            this.rbAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbAll.Location = new System.Drawing.Point(291, 49);
            this.rbAll.Name = "rbAll";
            this.rbAll.Size = new System.Drawing.Size(104, 24);
            this.rbAll.TabIndex = 7;
            this.rbAll.Text = "&All";
            this.rbAll.CheckedChanged += new System.EventHandler(this.rbAll_CheckedChanged);
			// 
			// rbUser
			// 
            this.rbUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbUser.Checked = true;
            this.rbUser.Location = new System.Drawing.Point(291, 71);
            this.rbUser.Name = "rbUser";
            this.rbUser.Size = new System.Drawing.Size(104, 24);
            this.rbUser.TabIndex = 6;
            this.rbUser.TabStop = true;
            this.rbUser.Text = "&User";
            this.rbUser.CheckedChanged += new System.EventHandler(this.rbUser_CheckedChanged);
			// 
			// pictureBox1
			// 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("WizardChoose")));
            this.pictureBox1.Location = new System.Drawing.Point(404, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(85, 50);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
			// 
			// tvObjects
			// 
            this.tvObjects.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tvObjects.CheckBoxes = true;
            this.tvObjects.HideSelection = false;
            this.tvObjects.ImageIndex = 0;
            this.tvObjects.ImageList = this.ilTree;
            this.tvObjects.Location = new System.Drawing.Point(16, 24);
            this.tvObjects.Name = "tvObjects";
            this.tvObjects.SelectedImageIndex = 0;
            this.tvObjects.Size = new System.Drawing.Size(264, 224);
            this.tvObjects.TabIndex = 6;
            this.tvObjects.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvObjects_BeforeCheck);
            this.tvObjects.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvObjects_AfterCheck);
            this.tvObjects.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvObjects_BeforeExpand);
            this.tvObjects.Click += new System.EventHandler(this.tvObjects_AfterSelect);
                this.tvObjects.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvObjects_MouseDown);

			//
			// ilTree
			//
			this.ilTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTree.ImageStream")));
			this.ilTree.TransparentColor = System.Drawing.Color.Magenta;
			this.ilTree.Images.SetKeyName(0, "");
			this.ilTree.Images.SetKeyName(1, "");
			// 
			// cbUsers
			// 
            this.cbUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUsers.Location = new System.Drawing.Point(303, 93);
            this.cbUsers.Name = "cbUsers";
            this.cbUsers.Size = new System.Drawing.Size(121, 21);
            this.cbUsers.TabIndex = 8;
            this.cbUsers.SelectionChangeCommitted += new System.EventHandler(this.cbUsers_IndexChanged);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilState.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.Name = "ObjectsWizStep2Page";
			this.pnHeader.ResumeLayout(false);
			this.pnHeader.PerformLayout();
			this.pnPage.ResumeLayout(false);
			this.pnPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Prepares the page on every entry; any failure, including an unsupported server, is shown
        /// as a message and returns false without calling the base.
        /// </summary>
        protected override bool OnActivate(bool forward)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // A fresh connection comes from the wizard on each activation and replaces the
                // previous one.
                connection = ((GeneratorOptions)this.Wizard).Connect();
                connection.Open();
                if (connection.ServerType == OracleServerType.TimesTen)
                    throw new NotSupportedException("Oracle TimesTen is not supported.");

                // The first column of each row of the "users" schema collection becomes a combo
                // item.
                DataTable users = connection.GetSchema("users");
                cbUsers.Items.Clear();
                for (int i =0; i<users.Rows.Count; i++)
                {
                    cbUsers.Items.Add(users.Rows[i][0]);
                }

                OracleCommand query = new OracleCommand("SELECT USER FROM DUAL", connection);
                // Setting Text on a drop-down list selects the matching owner, so the tree starts
                // with the session user's own types.
                current_user = (string) query.ExecuteScalar();
                cbUsers.Text = current_user;
                // Called by hand because rbUser is usually already checked, so its CheckedChanged
                // event would not fire to fill the tree.
                rbUser_CheckedChanged(this.rbUser, new EventArgs());

                // Runs after the tree is filled, because restoring works by matching the saved
                // infos against the tree's root nodes.
                DeserializeCheckedNames(((GeneratorOptions)this.Wizard).Get_Info().ObjectTypes);


            }
            catch (Exception ex1)
            {
                this.Wizard.ShowErrorMessage(ex1.Message);
                return false;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            return base.OnActivate (forward);
        }
        /// <summary>
        /// Fires both when rbUser gains and loses its check; the query only runs when it is the
        /// checked one.
        /// </summary>
        private void rbUser_CheckedChanged(object sender, EventArgs e)
        {
            cbUsers.Enabled = true;
            if(rbUser.Checked)
            {
                string SQL;
                // Lists complete object types of the owner bound to :OWNER, sorted by owner and
                // then type name.
                SQL =  @"SELECT DISTINCT o.OWNER owner, o.type_name FROM sys.ALL_TYPES o
          WHERE o.TYPECODE = 'OBJECT' AND INCOMPLETE <> 'YES' AND o.OWNER = :OWNER
ORDER BY 1,2";
                // Uses the wizard's single-owner cache; if it already holds entries the query is
                // not run again.
                PopulateTreeView(SQL, cbUsers.Text, ((GeneratorOptions)this.Wizard).getListUser());

            }
        }
        /// <summary>
        /// All-owners mode: the combo is disabled because the query has no owner filter.
        /// </summary>
        private void rbAll_CheckedChanged(object sender, EventArgs e)
        {
            cbUsers.Enabled = false;
            if(rbAll.Checked)
            {
                string SQL;
                SQL = @"SELECT DISTINCT o.OWNER owner, o.type_name attr FROM sys.ALL_TYPES o
          WHERE o.TYPECODE = 'OBJECT' AND INCOMPLETE <> 'YES'
ORDER BY 1,2";
                // A null owner tells PopulateTreeView not to add an OWNER parameter.
                PopulateTreeView(SQL, null, ((GeneratorOptions)this.Wizard).getListAll());
            }
        }

        #region Event Handlers

        private void tvObjects_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
                
        } 

        /// <summary>
        /// Selects the node under the pointer on any mouse button press, so the selection follows
        /// the node that was clicked.
        /// </summary>
        private void tvObjects_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Point where the mouse is clicked.
            TreeNode node = this.tvObjects.GetNodeAt(e.X, e.Y);
                
            if (node != null)
                this.tvObjects.SelectedNode = node;
        }

        #endregion

        #region Auxiliary Routines



        /// <summary>
        /// Recomputes one parent's state image from its children. Example: three attributes with
        /// two checked clears both flags, giving Mixed; all three checked keeps checkedNode true,
        /// giving Checked. Root nodes have no parent and return at once.
        /// </summary>
        private static void UpdateParentCheckState(TreeNode node)
        {
            TreeNode parent = node.Parent;
            if(parent == null) 
                return;

            bool checkedNode = true;
            bool uncheckedNode = true;
            foreach (TreeNode child in parent.Nodes)
            {
                if (child.Checked) 
                    uncheckedNode = false;
                else 
                    checkedNode = false;
            }
            if (checkedNode)
                NativeTreeHelper.SetCheckState(parent, NativeTreeHelper.NodeCheckState.Checked);
            else if (uncheckedNode)
                NativeTreeHelper.SetCheckState(parent, NativeTreeHelper.NodeCheckState.Unchecked);
            else
                NativeTreeHelper.SetCheckState(parent, NativeTreeHelper.NodeCheckState.Mixed);
        }

        /// <summary>
        /// Pushes a node's new state to each child's state image, then rolls the result up to its
        /// parent; in this two-level tree that covers both directions.
        /// </summary>
        private void tvObjects_AfterCheck(object sender, TreeViewEventArgs e)
        {
            foreach (TreeNode child in e.Node.Nodes)
            {
                if (e.Node.Checked)
                    NativeTreeHelper.SetCheckState(child, NativeTreeHelper.NodeCheckState.Checked);
                else
                    NativeTreeHelper.SetCheckState(child, NativeTreeHelper.NodeCheckState.Unchecked);
            }
            UpdateParentCheckState(e.Node);
        }
        
        /// <summary>
        /// Loads a type's attributes under its node once; a node that already has children is left
        /// alone.
        /// </summary>
        private void PopulateTreeView(TreeNode rootNode)
        {
                if(rootNode.Nodes == null ) return;         // данных нет
                if(rootNode.Nodes.Count >0) return;         // it was 
                var node = (ObjectTypeInfo) rootNode.Tag;

                // Attribute names are appended to the tagged info as they are read, so the list is
                // created on first use.
                if(node.Attributes==null)
                    node.Attributes = new ArrayList();

                // New attribute nodes copy the type node's current check, through both the Checked
                // flag and the native state image.
                NativeTreeHelper.NodeCheckState st = (rootNode.Checked) ? NativeTreeHelper.NodeCheckState.Checked : NativeTreeHelper.NodeCheckState.Unchecked;   
                OracleCommand query = new OracleCommand(@"SELECT DISTINCT a.ATTR_NAME attr FROM SYS.ALL_TYPE_ATTRS a
          WHERE a.TYPE_NAME = :TYPE_name AND a.OWNER = :OWNER
ORDER BY 1" , connection);
                // The two parameters are then filled by position: type name first, owner second.
                OracleCommandBuilder.DeriveParameters(query);
                // Names are kept quoted where needed for display and keys, so they are unquoted to
                // match the dictionary values.
                query.Parameters[0].Value = OracleUtils.UnQuote(node.TypeName);
                query.Parameters[1].Value = OracleUtils.UnQuote(node.Owner);
                OracleDataReader odrAttr = query.ExecuteReader();
                while(odrAttr.Read())
                {
                    // Quoted the same way as type names, so the node text matches what
                    // GetCheckedNames stores and DeserializeCheckedNames compares.
                    string attr_name = OracleUtils.QuoteIfNeed((string) odrAttr.GetValue(0));
                    node.Attributes.Add(attr_name);
                    TreeNode attr_node = new TreeNode(attr_name, 1, 1);
                    // Attribute nodes share their type's info object in Tag.
                    attr_node.Tag = node;
                    attr_node.Checked = rootNode.Checked;   // same checked
                    rootNode.Nodes.Add(attr_node);

                    NativeTreeHelper.SetCheckState(attr_node, st);
                    NativeTreeHelper.SetHasChildren(attr_node, false);
                }
                // A type without attributes loses the expand button that was forced on when the
                // root nodes were built.
                if(rootNode.Nodes.Count == 0)
                   NativeTreeHelper.SetHasChildren(rootNode, false);
            }
        /// <summary>
        /// Only root nodes load children; errors are shown as a message and the expansion goes on.
        /// </summary>
        private void tvObjects_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
            if(e.Node.Parent == null)
                PopulateTreeView(e.Node);

            }
            catch (Exception ex1 )
            {
                this.Wizard.ShowErrorMessage(ex1.Message);
            }
        }


        #endregion

        private void tvObjects_AfterSelect(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// SelectionChangeCommitted fires only on a user's choice, not when OnActivate sets Text.
        /// Clearing the cache forces the type query for the new owner.
        /// </summary>
        private void cbUsers_IndexChanged(object sender, EventArgs e)
        {
            ((GeneratorOptions)this.Wizard).getListUser().Clear(); // clear cache list Obj
            rbUser_CheckedChanged(this.rbUser, new EventArgs());
            
        }

        /// <summary>
        /// Only moving forward saves and checks the selection; going back leaves the saved info
        /// unchanged.
        /// </summary>
        protected override bool OnDeactivate(bool forward)
        {
            try
            {
                if(forward)
                {
                    OracleTypeWrapperGenerator info = ((GeneratorOptions) this.Wizard).Get_Info();
                    info.ObjectTypes = GetCheckedNames();
                    // At least one checked type is required; returning false keeps the wizard on
                    // this page.
                    if(info.ObjectTypes.Count == 0)
                    {
                        MessageBox.Show("Please select at least one Oracle object.", "dotConnect for Oracle");
                        return false;
                    }
                }
            }
            catch(Exception ee)
            {
                this.Wizard.ShowErrorMessage(ee.Message);
                return false;
            }
            return base.OnDeactivate(forward);
        }

        #region Avail Obj
        /// <summary>
        /// Rebuilds the root nodes from the cache, filling the cache from the query only when it is
        /// empty.
        /// </summary>
        private void PopulateTreeView(string SQL, string owner, SortedList tSorted)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                tvObjects.Nodes.Clear();
                if(tSorted.Count == 0)  // cache does not exist
                {
                    ((GeneratorOptions)this.Wizard).UserId = connection.UserId;           // save user/server
                    ((GeneratorOptions)this.Wizard).Server = connection.Server;           //
                    OracleCommand query = new OracleCommand(SQL, connection);
                    // The user-mode query binds :OWNER; the all-owners query has no parameter.
                    if (owner != null)
                        query.Parameters.Add(new OracleParameter("OWNER", owner));
                    OracleDataReader odrObjects = query.ExecuteReader();
                 

                    tSorted.Clear();
                    ObjectTypeInfo item = null;
                    while(odrObjects.Read())
                    {
                        string ownerName = OracleUtils.QuoteIfNeed(odrObjects.GetString(0));
                        string type_name = OracleUtils.QuoteIfNeed(odrObjects.GetString(1));
                        // Key is owner.type, e.g. HR and POINT_T give "HR.POINT_T", or the type
                        // name alone when the owner is empty; SortedList keeps the keys in order,
                        // and DISTINCT in the query keeps them unique for Add.
                        string keyName;
                        if(ownerName == null || ownerName == "")
                            keyName = type_name;
                        else 
                            keyName = ownerName + "." + type_name;
                    
                        item = new ObjectTypeInfo();
                        item.Owner = ownerName;
                        item.TypeName = type_name;

                        tSorted.Add(keyName, item);
                       } 

                   
                }
                //  Now Cache Valid
                foreach (DictionaryEntry dictEnum in  tSorted)
                {
                    ObjectTypeInfo t = (ObjectTypeInfo) dictEnum.Value;
                    TreeNode node;
                    node = new TreeNode(t.ToString() , 0, 0);
                    node.Tag = t;
                    tvObjects.Nodes.Add(node);
                    // Forces an expand button before any children exist, so BeforeExpand can load
                    // attributes on demand.
                    NativeTreeHelper.SetHasChildren(node, true);
                }
                if(tvObjects.Nodes.Count > 0)
                    tvObjects.SelectedNode = tvObjects.Nodes[0];
            }
            catch(Exception ex1)
            {
                this.Wizard.ShowErrorMessage(ex1.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Collects the checked type nodes keyed by their info's text, and rewrites each info's
        /// SelectedAttributes from its checked child nodes.
        /// </summary>
        private SortedList GetCheckedNames()
        {
            SortedList checkedNames = new SortedList();
            for (int i = 0; i < this.tvObjects.Nodes.Count; i++)
            {
                TreeNode node = this.tvObjects.Nodes[i];
                if (node.Checked)
                {
                    ObjectTypeInfo cls = (ObjectTypeInfo) node.Tag;
                    checkedNames.Add(cls.ToString(), node.Tag);

                    if(cls.SelectedAttributes==null)
                        cls.SelectedAttributes = new ArrayList();

                    // A type that was never expanded has no child nodes and ends with an empty
                    // list, which DeserializeCheckedNames reads as all attributes.
                    cls.SelectedAttributes.Clear();
                    for (int v = 0; v < node.Nodes.Count; v++)
                    {
                        if (node.Nodes[v].Checked) 
                            cls.SelectedAttributes.Add(node.Nodes[v].Text);
                    }

                }
            }
            return checkedNames;
        }

        /// <summary>
        /// Re-checks type nodes whose Tag is the very same info instance as a saved one; reference
        /// equality holds when both come from the wizard's cache.
        /// </summary>
        private void DeserializeCheckedNames(SortedList checkedNames)
        {
            if(checkedNames == null) return;

            foreach( ObjectTypeInfo v in checkedNames.Values)
            {
                for (int i = 0; i < this.tvObjects.Nodes.Count; i++)
                {
                    TreeNode node = this.tvObjects.Nodes[i];
                    ObjectTypeInfo cls = (ObjectTypeInfo) node.Tag;

                    if( cls == v )
                    {
                        // Setting Checked raises AfterCheck, which pushes the state to any loaded
                        // children and updates the parent.
                        node.Checked = true;
                        if(cls.SelectedAttributes != null)
                        {
                            // Attributes must be loaded before their checks can be restored; new
                            // nodes inherit the parent's check.
                            PopulateTreeView(node);
                            for (int v1 = 0; v1 < node.Nodes.Count; v1++)
                            {
                                bool flag = false;
                                foreach (string str in cls.SelectedAttributes)
                                {
                                    if (node.Nodes[v1].Text == str )
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                                // An attribute is checked if its text is in the saved list or the
                                // list is empty. Example: saved {X} with attributes X and Y checks
                                // X and unchecks Y, and AfterCheck then sets the type node to
                                // Mixed.
                                node.Nodes[v1].Checked = ((flag || cls.SelectedAttributes.Count==0));
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Edits native tree item state by filling a TvItem, copying it to unmanaged memory,
        /// sending it to the tree's window and freeing the buffer in finally.
        /// </summary>
        private sealed class NativeTreeHelper
        {
            private const int TVM_SETIMAGELIST = 4361;
            private const int TVM_GETITEM = 4364;
            private const int TVM_SETITEM = 4365;
            /// <summary>
            /// Mask flags tell the control which TvItem fields to read or write.
            /// </summary>
            private const uint TVIF_STATE = 8u;
            private const uint TVIF_HANDLE = 16u;
            private const uint TVIF_CHILDREN = 64u;
            /// <summary>
            /// The buffer size of TvItem as marshalled in this process (ten 4-byte fields in a 32-bit
            /// one; the handle and the text pointer take 8 bytes each in a 64-bit one).
            /// </summary>
            private static readonly int TVITEM_SIZE = Marshal.SizeOf(typeof(TvItem));
            private const uint TVSIL_STATE = 2u;
            /// <summary>
            /// Covers bits 12 to 15 of the item state, where the state image index sits, which
            /// matches the 12-bit shifts below.
            /// </summary>
            private const uint TVIS_STATEIMAGEMASK = 61440u;

            [DllImport("user32.DLL", EntryPoint = "SendMessage")]
            private static extern IntPtr SendMessage(IntPtr hWnd, int msg, uint wParam, IntPtr lParam);

            private NativeTreeHelper()
            {
            }

            /// <summary>
            /// ChildCount 1 shows an expand button with no child nodes and 0 hides it; skipped when
            /// the node has no native handle yet.
            /// </summary>
            public static void SetHasChildren(TreeNode node, bool hasChildren)
            {
                if (node != null && node.Handle != IntPtr.Zero)
                {
                    TvItem item;
                    item.Mask = TVIF_CHILDREN;
                    item.NodeHandle = node.Handle;
                    item.ChildCount = hasChildren ? 1 : 0;
                    item.TextMax = 0;
                    item.ImageIndex = 0;
                    item.SelectedImageIndex = 0;
                    item.Param = 0;
                    item.Text = "";
                    item.State = 0u;
                    item.StateMask = 0u;
                    IntPtr buffer = Marshal.AllocHGlobal(TVITEM_SIZE);
                    Marshal.StructureToPtr(item, buffer, false);
                    try
                    {
                        SendMessage(node.TreeView.Handle, TVM_SETITEM, 0u, buffer);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(buffer);
                    }
                }
            }

            /// <summary>
            /// Puts the state image index into bits 12 to 15, e.g. Checked (2) gives 2 &lt;&lt; 12
            /// = 8192. The state mask limits the change to those bits, so other state bits such as
            /// selection stay as they are.
            /// </summary>
            public static void SetCheckState(TreeNode node, NodeCheckState state)
            {
                TvItem item;
                item.Mask = TVIF_STATE | TVIF_HANDLE;
                item.NodeHandle = node.Handle;
                item.ChildCount = 0;
                item.TextMax = 0;
                item.ImageIndex = 0;
                item.SelectedImageIndex = 0;
                item.Param = 0;
                item.Text = "";
                item.State = (uint)state << 12;
                item.StateMask = TVIS_STATEIMAGEMASK;
                IntPtr buffer = Marshal.AllocHGlobal(TVITEM_SIZE);
                Marshal.StructureToPtr(item, buffer, false);
                try
                {
                    SendMessage(node.TreeView.Handle, TVM_SETITEM, 0u, buffer);
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }

            public static NodeCheckState GetCheckState(TreeNode node)
            {
                TvItem item;
                item.Mask = TVIF_STATE | TVIF_HANDLE;
                item.NodeHandle = node.Handle;
                item.ChildCount = 0;
                item.TextMax = 0;
                item.ImageIndex = 0;
                item.SelectedImageIndex = 0;
                item.Param = 0;
                item.Text = "";
                item.State = 0u;
                item.StateMask = TVIS_STATEIMAGEMASK;
                IntPtr buffer = Marshal.AllocHGlobal(TVITEM_SIZE);
                Marshal.StructureToPtr(item, buffer, false);
                try
                {
                    SendMessage(node.TreeView.Handle, TVM_GETITEM, 0u, buffer);
                    item = (TvItem)Marshal.PtrToStructure(buffer, typeof(TvItem));
                    return (NodeCheckState)(int)(item.State >> 12);
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }

            /// <summary>
            /// TVSIL_STATE selects the state image list, the one used for check images.
            /// </summary>
            public static void SetImageList(TreeView treeView, ImageList imageList)
            {
                SendMessage(treeView.Handle, TVM_SETIMAGELIST, TVSIL_STATE, imageList.Handle);
            }

            /// <summary>
            /// Values are state image indices: 0 shows no check image, and 1 to 3 pick pictures
            /// from the state list.
            /// </summary>
            public enum NodeCheckState
            {
                None = 0,
                Unchecked = 1,
                Checked = 2,
                Mixed = 3,
            }

            /// <summary>
            /// Fields follow the order of the native TVITEM structure, because StructureToPtr
            /// copies them in declaration order.
            /// </summary>
            private struct TvItem
            {
                public uint Mask;
                public IntPtr NodeHandle;
                public uint State;
                public uint StateMask;
                [MarshalAs(UnmanagedType.LPStr)]
                public string Text;
                public int TextMax;
                public int ImageIndex;
                public int SelectedImageIndex;
                public int ChildCount;
                public int Param;
            }
        }

    }
}
