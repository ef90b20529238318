/*
 * Last page of the package wizard. It shows the completion text and, when the wizard has a
 * designer host, a checkbox whose state is passed to PackageWizard.SetAddToDesigner. Without a
 * host, the placement text and the checkbox are hidden. On activation it disables Cancel and
 * relabels Next as Finish.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
  internal class FinishPage : StartEndPage
  {
    private CheckBox cbAddToDesigner;
    internal System.Windows.Forms.Label welcomeLabel;
    private System.Windows.Forms.Label lbDescription;
    internal System.Windows.Forms.Label commentLabel;
    private System.Windows.Forms.Label lbFinish;
    private System.Windows.Forms.Label lbComment2;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Creates the instance.
    /// </summary>
    public FinishPage(Devart.Common.Design.WizardBase.Wizard wizard)
      : base(wizard)
    {
      InitializeComponent();
      // pbImage and resources come from StartEndPage.
      this.pbImage.Image = ((System.Drawing.Image)(resources.GetObject("OraclePackagesWizardTitle")));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #region Infrastructure
    private void InitializeComponent()
    {
      this.cbAddToDesigner = new System.Windows.Forms.CheckBox();
      this.welcomeLabel = new System.Windows.Forms.Label();
      this.lbDescription = new System.Windows.Forms.Label();
      this.commentLabel = new System.Windows.Forms.Label();
      this.lbFinish = new System.Windows.Forms.Label();
      this.lbComment2 = new System.Windows.Forms.Label();
      this.pnPage.SuspendLayout();
      this.SuspendLayout();
            
      //
      // pnPage
      //
      this.pnPage.Controls.Add(this.lbComment2);
      this.pnPage.Controls.Add(this.lbFinish);
      this.pnPage.Controls.Add(this.commentLabel);
      this.pnPage.Controls.Add(this.lbDescription);
      this.pnPage.Controls.Add(this.welcomeLabel);
      this.pnPage.Controls.Add(this.cbAddToDesigner);

      this.pnPage.Controls.SetChildIndex(this.cbAddToDesigner, 0);
      this.pnPage.Controls.SetChildIndex(this.welcomeLabel, 0);
      this.pnPage.Controls.SetChildIndex(this.lbDescription, 0);
      this.pnPage.Controls.SetChildIndex(this.commentLabel, 0);
      this.pnPage.Controls.SetChildIndex(this.lbFinish, 0);
      this.pnPage.Controls.SetChildIndex(this.lbComment2, 0);
      //
      // cbAddToDesigner
      //
      this.cbAddToDesigner.Location = new System.Drawing.Point(186, 200);
      this.cbAddToDesigner.Name = "cbAddToDesigner";
      this.cbAddToDesigner.Size = new System.Drawing.Size(206, 24);
      this.cbAddToDesigner.TabIndex = 5;
      this.cbAddToDesigner.Text = "Add this OraclePackage to designer";
      this.cbAddToDesigner.CheckedChanged += new System.EventHandler(this.cbAddToDesigner_CheckedChanged);
      //
      // welcomeLabel
      //
      this.welcomeLabel.AutoSize = true;
      this.welcomeLabel.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.welcomeLabel.Location = new System.Drawing.Point(184, 24);
      this.welcomeLabel.Name = "lbWelcome";
      this.welcomeLabel.Size = new System.Drawing.Size(256, 18);
      this.welcomeLabel.TabIndex = 6;
      this.welcomeLabel.Text = "Wizard finished successfully ";
      //
      // lbDescription
      //
      this.lbDescription.AutoSize = true;
      this.lbDescription.Location = new System.Drawing.Point(184, 56);
      this.lbDescription.Name = "lbDescription";
      this.lbDescription.Size = new System.Drawing.Size(175, 13);
      this.lbDescription.TabIndex = 7;
      this.lbDescription.Text = "Choose OraclePackage placement.";
      //
      // commentLabel
      //
      this.commentLabel.AutoSize = true;
      this.commentLabel.Location = new System.Drawing.Point(184, 136);
      this.commentLabel.Name = "lbComment";
      this.commentLabel.Size = new System.Drawing.Size(248, 13);
      this.commentLabel.TabIndex = 8;
      this.commentLabel.Text = "OraclePackage Wizard performed required actions.";
      //
      // lbFinish
      //
      this.lbFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbFinish.AutoSize = true;
      this.lbFinish.Location = new System.Drawing.Point(184, 288);
      this.lbFinish.Name = "lbFinish";
      this.lbFinish.Size = new System.Drawing.Size(164, 13);
      this.lbFinish.TabIndex = 9;
      this.lbFinish.Text = "Click \"Finish\" to close the wizard.";
      //
      // lbComment2
      //
      this.lbComment2.Location = new System.Drawing.Point(184, 152);
      this.lbComment2.Name = "lbComment2";
      this.lbComment2.Size = new System.Drawing.Size(288, 48);
      this.lbComment2.TabIndex = 10;
      this.lbComment2.Text = "Components on {0} were updated. Specify whether you want OraclePackage to be visib" +
          "le in WinForms Designer.";
      //
      // FinishPage
      //
      this.Name = "FinishPage";
      this.pnPage.ResumeLayout(false);
      this.pnPage.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    protected override bool ActivatePage(bool forward)
    {
      if (((DesignWizard)this.Wizard).DesignerHost == null)
      {
        this.lbDescription.Visible = false;
        this.lbComment2.Visible = false;
        this.cbAddToDesigner.Visible = false;
      }
      else
      {
        // Format replaces the template, so the {0} is used up on first activation and later
        // activations keep the first document name.
        lbComment2.Text = string.Format(lbComment2.Text, ((DesignWizard)this.Wizard).DocumentName);
      }

      //finish page look like usual wizard page.
      this.Wizard.ButtonCancel.Enabled = false;
      this.Wizard.ButtonNext.Text = "Finish";
      this.Wizard.ButtonNext.Select();
      return base.OnActivate(forward);
    }


    /// <summary>
    /// Casts Wizard to PackageWizard, so this page works only inside that wizard; any other wizard
    /// makes the cast throw.
    /// </summary>
    private void cbAddToDesigner_CheckedChanged(object sender, EventArgs e)
    {
      ((PackageWizard)this.Wizard).SetAddToDesigner( this.cbAddToDesigner.Checked);
    }


  }
}
