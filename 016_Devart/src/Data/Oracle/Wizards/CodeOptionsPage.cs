/*
 * A wizard page collects code generation options for a wrapper class: type name, namespace, name
 * case style, underscore removal, nullable use and output language. OnActivate reads these from
 * the GeneratorSettings returned by PackageWizard.GetHelper into the controls. Moving forward
 * writes them back through SaveSettings and then asks the wizard to add the package to the
 * project. TypeAssigned records whether the user has typed in a text box. While it is false,
 * changing the case or underscore options saves the settings and regenerates the type name.
 */
using System;
using Devart.Common.Design;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Devart.Data.Oracle.Wizards
{
	internal class CodeOptionsPage : Devart.Common.Design.WizardBase.InteriorPage
	{
		private Label label1;
		private Label label2;
		private Label label3;
		private GroupBox groupBox;
		private TextBox edTypeName;
		private TextBox edNamespace;
		private RadioButton rbUpper;
		private RadioButton rbLower;
		private RadioButton rbCapitalized;
		private RadioButton rbUnchanged;
		private CheckBox chkUnderscores;
		private GeneratorSettings metadata;
		private PictureBox pictureBox1;
        private CheckBox chkUseNullable;
        private Panel pLanguage;
        private ComboBox cbLanguage;
        private Label label4;
        private bool TypeAssigned;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CodeOptionsPage(Devart.Common.Design.WizardBase.Wizard _wizard) : base(_wizard)
		{
            InitializeComponent();
            // Pascal becomes item index 2, after CS and VB. SaveSettings maps index 2 to
            // DotNetLanguage.Delphi, and SetupLanguageOptions selects it for Delphi projects. That
            // index exists only when this branch ran.
            if (((PackageWizard)Wizard).GetCodeProviderType() != typeof(object))
                cbLanguage.Items.Add("Pascal"); 
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
		{
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeOptionsPage));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.edTypeName = new System.Windows.Forms.TextBox();
            this.edNamespace = new System.Windows.Forms.TextBox();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.rbLower = new System.Windows.Forms.RadioButton();
            this.rbUnchanged = new System.Windows.Forms.RadioButton();
            this.rbUpper = new System.Windows.Forms.RadioButton();
            this.rbCapitalized = new System.Windows.Forms.RadioButton();
            this.chkUnderscores = new System.Windows.Forms.CheckBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.chkUseNullable = new System.Windows.Forms.CheckBox();
            this.pLanguage = new System.Windows.Forms.Panel();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pnHeader.SuspendLayout();
            this.pnPage.SuspendLayout();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pLanguage.SuspendLayout();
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
            this.pnPage.Controls.Add(this.pLanguage);
            this.pnPage.Controls.Add(this.chkUseNullable);
            this.pnPage.Controls.Add(this.chkUnderscores);
            this.pnPage.Controls.Add(this.groupBox);
            this.pnPage.Controls.Add(this.edNamespace);
            this.pnPage.Controls.Add(this.edTypeName);
            this.pnPage.Controls.Add(this.label3);
            this.pnPage.Controls.Add(this.label2);
            this.pnPage.Controls.Add(this.label1);
            // 
            // lbHeaderTitle
            // 
            this.lbHeaderTitle.Size = new System.Drawing.Size(180, 13);
            this.lbHeaderTitle.Text = "Setup code generation options";
            // 
            // lbHeaderSubtitle
            // 
            this.lbHeaderSubtitle.Size = new System.Drawing.Size(360, 32);
            this.lbHeaderSubtitle.Text = "Code generation options directly affect code style of the produced compile unit.";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(16, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(320, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "What is the type name of the generated wrapper class?";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(16, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(232, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "What namespace it should be placed in?";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(16, 113);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(262, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Choose method and parameter naming style.";
            // 
            // edTypeName
            // 
            this.edTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edTypeName.Location = new System.Drawing.Point(24, 24);
            this.edTypeName.Name = "edTypeName";
            this.edTypeName.Size = new System.Drawing.Size(444, 20);
            this.edTypeName.TabIndex = 4;
            this.edTypeName.TextChanged += new System.EventHandler(this.edTypeName_TextChanged);
            // 
            // edNamespace
            // 
            this.edNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edNamespace.Location = new System.Drawing.Point(24, 77);
            this.edNamespace.Name = "edNamespace";
            this.edNamespace.Size = new System.Drawing.Size(444, 20);
            this.edNamespace.TabIndex = 6;
            this.edNamespace.TextChanged += new System.EventHandler(this.edTypeName_TextChanged);
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.rbUpper);
            this.groupBox.Controls.Add(this.rbLower);
            this.groupBox.Controls.Add(this.rbCapitalized);
            this.groupBox.Controls.Add(this.rbUnchanged);
            this.groupBox.Location = new System.Drawing.Point(24, 133);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(184, 120);
            this.groupBox.TabIndex = 8;
            this.groupBox.TabStop = false;
            this.groupBox.Text = " Case ";
            // 
            // rbLower
            // 
            this.rbLower.Location = new System.Drawing.Point(16, 64);
            this.rbLower.Name = "rbLower";
            this.rbLower.Size = new System.Drawing.Size(104, 24);
            this.rbLower.TabIndex = 2;
            this.rbLower.Text = "&Lower";
            this.rbLower.CheckedChanged += new System.EventHandler(this.rbUnchanged_CheckedChanged);
            // 
            // rbUnchanged
            // 
            this.rbUnchanged.Location = new System.Drawing.Point(16, 16);
            this.rbUnchanged.Name = "rbUnchanged";
            this.rbUnchanged.Size = new System.Drawing.Size(104, 24);
            this.rbUnchanged.TabIndex = 0;
            this.rbUnchanged.Text = "&Unchanged";
            this.rbUnchanged.CheckedChanged += new System.EventHandler(this.rbUnchanged_CheckedChanged);
            // 
            // rbUpper
            // 
            this.rbUpper.Location = new System.Drawing.Point(16, 88);
            this.rbUpper.Name = "rbUpper";
            this.rbUpper.Size = new System.Drawing.Size(104, 24);
            this.rbUpper.TabIndex = 3;
            this.rbUpper.Text = "U&pper";
            this.rbUpper.CheckedChanged += new System.EventHandler(this.rbUnchanged_CheckedChanged);
            // 
            // rbCapitalized
            // 
            this.rbCapitalized.Location = new System.Drawing.Point(16, 40);
            this.rbCapitalized.Name = "rbCapitalized";
            this.rbCapitalized.Size = new System.Drawing.Size(104, 24);
            this.rbCapitalized.TabIndex = 1;
            this.rbCapitalized.Text = "&Capitalized";
            this.rbCapitalized.CheckedChanged += new System.EventHandler(this.rbUnchanged_CheckedChanged);
            // 
            // chkUnderscores
            // 
            this.chkUnderscores.Location = new System.Drawing.Point(232, 141);
            this.chkUnderscores.Name = "chkUnderscores";
            this.chkUnderscores.Size = new System.Drawing.Size(176, 24);
            this.chkUnderscores.TabIndex = 9;
            this.chkUnderscores.Text = "&Remove underscores";
            this.chkUnderscores.CheckedChanged += new System.EventHandler(this.chkUnderscores_CheckedChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("WizardArrows")));
            this.pictureBox1.Location = new System.Drawing.Point(403, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(85, 52);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // chkUseNullable
            // 
            this.chkUseNullable.Location = new System.Drawing.Point(232, 167);
            this.chkUseNullable.Name = "chkUseNullable";
            this.chkUseNullable.Size = new System.Drawing.Size(176, 24);
            this.chkUseNullable.TabIndex = 10;
            this.chkUseNullable.Text = "Use &Nullable types";
            // 
            // pLanguage
            // 
            this.pLanguage.Controls.Add(this.cbLanguage);
            this.pLanguage.Controls.Add(this.label4);
            this.pLanguage.Location = new System.Drawing.Point(215, 189);
            this.pLanguage.Name = "pLanguage";
            this.pLanguage.Size = new System.Drawing.Size(183, 72);
            this.pLanguage.TabIndex = 12;
            this.pLanguage.Visible = false;
            // 
            // cbLanguage
            // 
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.FormattingEnabled = true;
            this.cbLanguage.Items.AddRange(new object[] {
            "CS",
            "VB"});
            this.cbLanguage.Location = new System.Drawing.Point(18, 24);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(71, 21);
            this.cbLanguage.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(19, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Language";
            // 
            // PackWizStep3Page
            // 
            this.Name = "PackWizStep3Page";
            this.pnHeader.ResumeLayout(false);
            this.pnHeader.PerformLayout();
            this.pnPage.ResumeLayout(false);
            this.pnPage.PerformLayout();
            this.groupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pLanguage.ResumeLayout(false);
            this.pLanguage.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        protected override bool OnActivate(bool forward)
        {
			try
			{
				metadata = ((PackageWizard)Wizard).GetHelper();

				edTypeName.Text = metadata.a(metadata.j(), true);
                // An empty namespace in the settings is first replaced by the project's default
                // namespace, and the box then shows the value read back from metadata.
                if (metadata.m() == "")
                    metadata.b(((PackageWizard)Wizard).Project.DefaultNamespace);
				edNamespace.Text = metadata.m();
				chkUnderscores.Checked = metadata.p();

				// Styles other than Capitalized, Lower and Upper check Unchanged, which
				// SaveSettings writes back as NameCaseStyle.Auto.
				switch (metadata.n())
				{
                    case NameCaseStyle.Capitalized:
                        rbCapitalized.Checked = true;
						break;
                    case NameCaseStyle.Lower:
                        rbLower.Checked = true;
						break;
                    case NameCaseStyle.Upper:
                        rbUpper.Checked = true;
						break;
					default:
						rbUnchanged.Checked = true;
						break;
				}
                SetupLanguageOptions();
                // Setting the text boxes above raises TextChanged, which sets TypeAssigned.
                // Resetting it here lets later case or underscore changes regenerate the name
                // until the user edits a box.
                TypeAssigned = false;
 			}
			catch (Exception ex)
			{
				Wizard.ShowErrorMessage(ex.Message);
                return false;
			}
            return base.OnActivate(forward);
        }

        /// <summary>
        /// Moving forward saves the controls and asks the wizard to add the package; a failure in
        /// either returns false without reaching the base. Next is disabled while this runs, and
        /// the finally block re-enables it on every path, including the early returns. Moving back
        /// only resets the Next button text.
        /// </summary>
        protected override bool OnDeactivate(bool forward)
        {
			if (forward)
			{
				try
				{
					Wizard.ButtonNext.Enabled = false;
					try
					{
                        SaveSettings();
                    }
					catch (Exception ex)
					{
						Wizard.ShowErrorMessage(ex.Message);
						return false;
					}
					if(!((PackageWizard)Wizard).TryAddPackageToProject())
						return false;
				}
				finally
				{
					Wizard.ButtonNext.Enabled = true;
				}
			}
			else
				Wizard.ButtonNext.Text = "Next >";
	
			return base.OnDeactivate(forward);
        }

        private void SaveSettings()
        {
            metadata.d(edTypeName.Text);
            metadata.b(edNamespace.Text);
            metadata.a(chkUnderscores.Checked);
            metadata.c(chkUseNullable.Checked);

            if (rbCapitalized.Checked)
                metadata.a(NameCaseStyle.Capitalized);
            else if (rbLower.Checked)
                metadata.a(NameCaseStyle.Lower);
            else if (rbUpper.Checked)
                metadata.a(NameCaseStyle.Upper);
            else
				metadata.a(NameCaseStyle.Auto);
            // SelectedIndex 1 maps to VbNet and 2 to Delphi; 0, and -1 when nothing is selected,
            // fall to C.
            switch (cbLanguage.SelectedIndex)
            {
                case 1:
                    metadata.a(DotNetLanguage.VbNet);
                    break;
                case 2:
                    metadata.a(DotNetLanguage.Delphi);
                    break;
                default:
                    metadata.a(DotNetLanguage.C);
                    break;
            }
        }

        private void SetupLanguageOptions()
        {
            DotNetLanguage fLang = ((PackageWizard)Wizard).Project.Language;
            // The language panel shows only for project languages other than C, VbNet and Delphi.
            // For those three, the hidden combo is still set to match, so SaveSettings writes the
            // project's own language: for example, a VbNet project gives index 1 and so VbNet.
            pLanguage.Visible = !(fLang == DotNetLanguage.C || fLang == DotNetLanguage.VbNet || fLang == DotNetLanguage.Delphi);
            switch (fLang)
            {
                case DotNetLanguage.Delphi:
                    cbLanguage.SelectedIndex = 2;
                    break;
                case DotNetLanguage.VbNet:
                    cbLanguage.SelectedIndex = 1;
                    break;
                default:
                    cbLanguage.SelectedIndex = 0;
                    break;
            }
        }

        private void edTypeName_TextChanged(object sender, System.EventArgs e)
		{
            // This handler is also wired to edNamespace, so editing either box counts as assigning
            // the name and stops the automatic renaming below.
            TypeAssigned = true;
		}

        private void chkUnderscores_CheckedChanged(object sender, System.EventArgs e)
		{
            // SaveSettings runs first so the regenerated name reflects the new option. Assigning
            // edTypeName.Text raises TextChanged, which sets TypeAssigned, so it is reset to false
            // to keep regeneration on.
            if (!TypeAssigned)
            {
                SaveSettings();
                edTypeName.Text = metadata.a(metadata.j(), true);
                TypeAssigned = false;
            }
        }

        private void rbUnchanged_CheckedChanged(object sender, System.EventArgs e)
		{
            // All four case radios share this handler. A switch raises CheckedChanged on both the
            // old and the new button, and the Checked test lets only the newly checked one
            // regenerate the name.
            if (((RadioButton)sender).Checked && !TypeAssigned)
            {
                SaveSettings();
                edTypeName.Text = metadata.a(metadata.j(), true);
                TypeAssigned = false;
            }
        }
		
	}
}
