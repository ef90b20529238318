/*
 * A wizard page lists Oracle packages from sys.all_objects, either for the owner chosen in cbUsers
 * or for all owners. It passes the chosen package's owner and name to the GeneratorSettings when
 * the page is left. OnActivate opens the wizard's connection, rejects TimesTen, fills the user
 * combo from the users schema and reads the session user. It then fills the list for that user and
 * reselects the package already held in the settings. Query results are cached in ArrayLists owned
 * by the wizard: the secondary list for one owner, the primary list for all. FillPackageListBox
 * queries only when its list is empty, and picking another user clears the secondary cache.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using Devart.Data.Oracle;
using System.Resources;

namespace Devart.Data.Oracle.Wizards
{
	internal class PackageSelectionPage : Devart.Common.Design.WizardBase.InteriorPage
	{
		private ListBox lbxPackages;
		private Label label2;
		private Label label3;
		private RadioButton rbAll;
		private RadioButton rbUser;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private OracleConnection connection;
		private PictureBox pictureBox1;
		private ComboBox cbUsers;

        /// <summary>
        /// The ListBox displays items through ToString. A null or empty Owner shows ObjectName
        /// alone; otherwise, Owner APP and ObjectName PKG1 show as APP.PKG1.
        /// </summary>
        private struct PackageItem
		{
            public string Owner;
            public string ObjectName;
            
            public override string ToString()
            {
                if (Owner == null || Owner == "")
                    return ObjectName;
                return Owner + "." + ObjectName;
            }
		}

        /// <summary>
        /// Holds the session schema from SELECT USER FROM DUAL. It is used as the owner for items
        /// without one and as the initial cbUsers choice.
        /// </summary>
        private string TheUser = "";
	
        public PackageSelectionPage(Devart.Common.Design.WizardBase.Wizard _wizard) : base(_wizard)
        {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override bool OnDeactivate(bool forward)
        {
            try
            {
                GeneratorSettings __package = ((PackageWizard)Wizard).GetHelper();
                // Nothing is passed to the settings when no package is selected, and an item
                // without an owner falls back to TheUser. This runs in both directions; an error
                // returns false without calling the base.
                if (lbxPackages.SelectedIndex >= 0)
                {
                    PackageItem nEF = (PackageItem)lbxPackages.Items[lbxPackages.SelectedIndex];
                    if (nEF.Owner == null || nEF.Owner == "")
                        __package.c(TheUser);
                    else
                        __package.c(nEF.Owner);
                    __package.a(nEF.ObjectName);
                }
            }
            catch (Exception ex)
            {
				Wizard.ShowErrorMessage(ex.Message);
                return false;
            }
	
			return base.OnDeactivate(forward);
        }

        private void FillPackageListBox(String sql, String owner, ArrayList buffer)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                lbxPackages.Items.Clear();
			    // The query runs only when the buffer is empty; otherwise the cached items are
			    // shown again, so a cleared buffer forces a fresh query.
			    if (buffer.Count == 0)
                {
					((PackageWizard)Wizard).selectedPackage = connection.UserId;
					((PackageWizard)Wizard).selectedSchema = connection.Server;

                    OracleCommand cmd = new OracleCommand(sql, connection);
                    if (owner != null)
                        cmd.Parameters.Add(new OracleParameter("owner", owner));
                    OracleDataReader reader = cmd.ExecuteReader();
                    buffer.Clear();
                    while (reader.Read())
                    {
                        PackageItem nEF = new PackageItem();
                        // The SQL selects object_name and then owner, so column 1 is the owner and
                        // column 0 the name; both are stored in QuoteIfNeed form.
                        nEF.Owner = OracleUtils.QuoteIfNeed(reader.GetString(1));
                        nEF.ObjectName = OracleUtils.QuoteIfNeed(reader.GetString(0));
                        buffer.Add(nEF);
                    }
                }
                for (int i = 0; i < buffer.Count; i++)
                    lbxPackages.Items.Add(buffer[i]);
                // Selecting index 0 raises SelectedIndexChanged, which enables Next; an empty list
                // disables it instead.
                if (lbxPackages.Items.Count > 0)
                    lbxPackages.SelectedIndex = 0;
                else
                    Wizard.ButtonNext.Enabled = false;
            }
            catch (Exception ex)
            {
				// The error is shown but not rethrown, so the list may stay empty.
				Wizard.ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageSelectionPage));
            this.lbxPackages = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.rbAll = new System.Windows.Forms.RadioButton();
            this.rbUser = new System.Windows.Forms.RadioButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cbUsers = new System.Windows.Forms.ComboBox();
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
            this.pnPage.Controls.Add(this.label3);
            this.pnPage.Controls.Add(this.label2);
            this.pnPage.Controls.Add(this.rbAll);
            this.pnPage.Controls.Add(this.rbUser);
            this.pnPage.Controls.Add(this.lbxPackages);
            // 
            // lbHeaderTitle
            // 
            this.lbHeaderTitle.Size = new System.Drawing.Size(138, 13);
            this.lbHeaderTitle.Text = "Choose Oracle package";
            // 
            // lbHeaderSubtitle
            // 
            this.lbHeaderSubtitle.Size = new System.Drawing.Size(352, 32);
            this.lbHeaderSubtitle.Text = "From list below choose Oracle package to create wrapper class for.";
            // 
            // lbxPackages
            // 
            this.lbxPackages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxPackages.Location = new System.Drawing.Point(16, 24);
            this.lbxPackages.Name = "lbxPackages";
            this.lbxPackages.Size = new System.Drawing.Size(258, 225);
            this.lbxPackages.TabIndex = 4;
            this.lbxPackages.SelectedIndexChanged += new System.EventHandler(this.lbxPackages_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(103, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "&Available packages:";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(288, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(147, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "What packages to show?";
            // 
            // rbAll
            // 
            this.rbAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbAll.Location = new System.Drawing.Point(291, 53);
            this.rbAll.Name = "rbAll";
            this.rbAll.Size = new System.Drawing.Size(104, 16);
            this.rbAll.TabIndex = 7;
            this.rbAll.Text = "&All";
            this.rbAll.CheckedChanged += new System.EventHandler(this.rbAll_CheckedChanged);
            // 
            // rbUser
            // 
            this.rbUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbUser.Checked = true;
            this.rbUser.Location = new System.Drawing.Point(291, 75);
            this.rbUser.Name = "rbUser";
            this.rbUser.Size = new System.Drawing.Size(104, 16);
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
            this.pictureBox1.Size = new System.Drawing.Size(85, 52);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // cbUsers
            // 
            this.cbUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUsers.Location = new System.Drawing.Point(304, 97);
            this.cbUsers.Name = "cbUsers";
            this.cbUsers.Size = new System.Drawing.Size(121, 21);
            this.cbUsers.TabIndex = 9;
            this.cbUsers.SelectionChangeCommitted += new System.EventHandler(this.cbUsers_SelectionChangeCommitted);
            // 
            // PackWizStep2Page
            // 
            this.Name = "PackWizStep2Page";
            this.pnHeader.ResumeLayout(false);
            this.pnHeader.PerformLayout();
            this.pnPage.ResumeLayout(false);
            this.pnPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        protected override bool OnActivate(bool forward)
        {
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				connection = ((PackageWizard)Wizard).GetConnection();
				connection.Open();
				
				// TimesTen servers are rejected right after opening; the exception reaches the
				// catch below, and activation returns false.
				if (connection.ServerType == OracleServerType.TimesTen)
					throw new NotSupportedException("Oracle TimesTen is not supported.");

				DataTable users = connection.GetSchema("users");
				cbUsers.Items.Clear();
				for (int i = 0; i < users.Rows.Count; i++)
					cbUsers.Items.Add(users.Rows[i][0]);

				OracleCommand cmd = new OracleCommand("SELECT USER FROM DUAL", connection);
				TheUser = (string) cmd.ExecuteScalar();
				cbUsers.Text = TheUser;
				// This direct call fills the list for TheUser. It does nothing if rbAll is the
				// checked button, leaving the list as it was.
				rbUser_CheckedChanged(rbUser, new EventArgs());

				GeneratorSettings pckg = ((PackageWizard)Wizard).GetHelper();
				
				// Reselects the package held in the settings: names must match, and owners must
				// match, with TheUser standing in for an empty owner. With no match, the selection
				// made by FillPackageListBox stays.
				for (int i = 0; i < lbxPackages.Items.Count; i++)
				{
					PackageItem pkg = (PackageItem)lbxPackages.Items[i];
					bool Match = false;
					if (pckg.j() == pkg.ObjectName)
					{
						if (pkg.Owner == null || pkg.Owner == "")
							Match = pckg.r() == TheUser;
						else
							Match = pckg.r() == pkg.Owner;
					}
					if (Match)
					{
						lbxPackages.SelectedIndex = i;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Wizard.ShowErrorMessage(ex.Message);
                return false;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

            return base.OnActivate(forward);
        }

		private void rbUser_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbUser.Checked)
			{
                // :owner is bound by FillPackageListBox from cbUsers.Text, and the rows are cached
                // in the wizard's secondary list.
                String sql = @"SELECT DISTINCT object_name, owner FROM sys.all_objects WHERE object_type = 'PACKAGE' and owner = :owner ORDER BY owner || '.' || object_name";
				FillPackageListBox(sql, cbUsers.Text, ((PackageWizard)Wizard).GetSecondaryItems());
			}
		}

		private void rbAll_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbAll.Checked)
			{
                String sql = @"SELECT DISTINCT object_name, owner FROM sys.all_objects WHERE object_type = 'PACKAGE' ORDER BY owner || '.' || object_name";
				// No owner parameter is bound here, and the rows go to the primary list, which
				// this page never clears.
				FillPackageListBox(sql, null, ((PackageWizard)Wizard).GetPrimaryItems());
			}
		}

		private void lbxPackages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Wizard.ButtonNext.Enabled = lbxPackages.SelectedIndex >= 0;
		}

		/// <summary>
		/// Clearing the secondary cache makes FillPackageListBox query again for the newly chosen
		/// owner instead of showing the previous owner's packages.
		/// </summary>
		private void cbUsers_SelectionChangeCommitted(object sender, EventArgs e)
		{
			((PackageWizard)Wizard).GetSecondaryItems().Clear();
			rbUser_CheckedChanged(rbUser, new EventArgs());
		}
	}
}
