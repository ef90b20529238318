using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design.WizardBase
{
	/// <summary>
	/// A wizard: its pages (AddPages) shown one at a time in a WizardForm, moved through with
	/// Back and Next; Next on the last page finishes. A page may refuse to be left or entered.
	/// </summary>
	public abstract class Wizard
	{
		private readonly ArrayList pages = new ArrayList();
		private int current = -1;
		private Form parent;

		/// <summary>Fills pages and returns the first one; the form to show them in is set to Parent here.</summary>
		protected abstract WizardPageBase AddPages(ArrayList pages);

		/// <summary>The wizard's form.</summary>
		public Form Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		private WizardForm Form
		{
			get { return (WizardForm)parent; }
		}

		public Button ButtonNext
		{
			get { return Form.btNext; }
		}

		public Button ButtonBack
		{
			get { return Form.btBack; }
		}

		public Button ButtonCancel
		{
			get { return Form.btCancel; }
		}

		public ICollection Pages
		{
			get { return pages; }
		}

		public WizardPageBase CurrentPage
		{
			get { return current < 0 ? null : (WizardPageBase)pages[current]; }
		}

		public void ShowErrorMessage(string message)
		{
			MessageBox.Show(parent, message, parent == null ? string.Empty : parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>Called when Next is pressed on the last page; closes the form with OK.</summary>
		public virtual void Finish()
		{
			parent.DialogResult = DialogResult.OK;
			parent.Close();
		}

		/// <summary>Builds the pages and the form and shows the first page; Run then shows the form.</summary>
		public void Start()
		{
			pages.Clear();
			WizardPageBase first = AddPages(pages);
			if (parent == null)
				parent = new WizardForm();
			Form.btNext.Click += delegate { Next(); };
			Form.btBack.Click += delegate { Back(); };
			foreach (WizardPageBase page in pages)
			{
				page.Visible = false;
				page.Dock = DockStyle.Fill;
				Form.pnPages.Controls.Add(page);
			}
			Show(pages.IndexOf(first), true);
		}

		public DialogResult Run(IWin32Window owner)
		{
			Start();
			return parent.ShowDialog(owner);
		}

		public void Next()
		{
			if (CurrentPage != null && !CurrentPage.Deactivate(true))
				return;
			if (current == pages.Count - 1)
				Finish();
			else
				Show(current + 1, true);
		}

		public void Back()
		{
			if (current <= 0 || !CurrentPage.Deactivate(false))
				return;
			Show(current - 1, false);
		}

		private void Show(int index, bool forward)
		{
			WizardPageBase old = CurrentPage;
			current = index;
			ButtonBack.Enabled = index > 0;
			ButtonNext.Text = index == pages.Count - 1 ? "Finish" : "Next >";
			ButtonNext.Enabled = true;
			ButtonCancel.Enabled = true;
			if (!CurrentPage.Activate(forward) && old != null)
			{
				current = pages.IndexOf(old);
				return;
			}
			if (old != null)
				old.Visible = false;
			CurrentPage.Visible = true;
		}
	}

	/// <summary>A wizard run from a designer: it knows the designer host, the project and the document.</summary>
	public abstract class DesignWizard : Wizard
	{
		protected string providerName;
		private IDesignerHost designerHost;
		private IIdeProject project;
		private string documentName;

		public IDesignerHost DesignerHost
		{
			get { return designerHost; }
		}

		public IIdeProject Project
		{
			get { return project; }
		}

		public string DocumentName
		{
			get { return documentName; }
		}

		public DialogResult ShowWizard(IDesignerHost designerHost, IIdeProject project, string documentName)
		{
			this.designerHost = designerHost;
			this.project = project;
			this.documentName = documentName;
			IUIService ui = designerHost == null ? null : (IUIService)designerHost.GetService(typeof(IUIService));
			return Run(ui == null ? null : ui.GetDialogOwnerWindow());
		}
	}

	/// <summary>The wizard's window: the page area and the Back, Next and Cancel buttons.</summary>
	public class WizardForm : Form
	{
		protected internal Panel pnPages;
		protected internal Button btBack;
		protected internal Button btNext;
		protected internal Button btCancel;

		public WizardForm()
		{
			pnPages = new Panel();
			btBack = new Button();
			btNext = new Button();
			btCancel = new Button();
			SuspendLayout();
			pnPages.Dock = DockStyle.Top;
			pnPages.Height = 320;
			btBack.Text = "< Back";
			btBack.Location = new Point(240, 328);
			btBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btNext.Text = "Next >";
			btNext.Location = new Point(320, 328);
			btNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btCancel.Text = "Cancel";
			btCancel.Location = new Point(408, 328);
			btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btCancel.DialogResult = DialogResult.Cancel;
			CancelButton = btCancel;
			ClientSize = new Size(490, 359);
			Controls.AddRange(new Control[] { pnPages, btBack, btNext, btCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}
	}

	/// <summary>A page of a wizard.</summary>
	public class WizardPageBase : UserControl
	{
		private readonly Wizard wizard;
		protected Panel pnPage;

		public WizardPageBase(Wizard wizard)
		{
			this.wizard = wizard;
			pnPage = new Panel();
			pnPage.Dock = DockStyle.Fill;
			Controls.Add(pnPage);
			Size = new Size(490, 320);
		}

		public Wizard Wizard
		{
			get { return wizard; }
		}

		/// <summary>The page is about to be shown; false keeps the wizard on the page it was on.</summary>
		protected virtual bool OnActivate(bool forward)
		{
			return true;
		}

		/// <summary>The page is about to be left; false keeps it shown.</summary>
		protected virtual bool OnDeactivate(bool forward)
		{
			return true;
		}

		/// <summary>What the wizard calls when it shows the page.</summary>
		protected virtual bool ActivatePage(bool forward)
		{
			return OnActivate(forward);
		}

		protected virtual bool DeactivatePage(bool forward)
		{
			return OnDeactivate(forward);
		}

		internal bool Activate(bool forward)
		{
			return ActivatePage(forward);
		}

		internal bool Deactivate(bool forward)
		{
			return DeactivatePage(forward);
		}
	}

	/// <summary>A page between the first and the last: a header with a title and a subtitle above the page area.</summary>
	public class InteriorPage : WizardPageBase
	{
		protected Panel pnHeader;
		protected Label lbHeaderTitle;
		protected Label lbHeaderSubtitle;

		public InteriorPage(Wizard wizard) : base(wizard)
		{
			pnHeader = new Panel();
			lbHeaderTitle = new Label();
			lbHeaderSubtitle = new Label();
			pnHeader.Dock = DockStyle.Top;
			pnHeader.Height = 58;
			pnHeader.BackColor = SystemColors.Window;
			lbHeaderTitle.Location = new Point(16, 8);
			lbHeaderTitle.Font = new Font(Font, FontStyle.Bold);
			lbHeaderTitle.AutoSize = true;
			lbHeaderSubtitle.Location = new Point(24, 24);
			lbHeaderSubtitle.Size = new Size(440, 32);
			pnHeader.Controls.Add(lbHeaderTitle);
			pnHeader.Controls.Add(lbHeaderSubtitle);
			Controls.Add(pnHeader);
			pnPage.BringToFront();
		}

		public DesignWizard ParentWizard
		{
			get { return (DesignWizard)Wizard; }
		}
	}

	/// <summary>The first or the last page: a picture at the left, the page's resources at hand.</summary>
	public class StartEndPage : WizardPageBase
	{
		protected PictureBox pbImage;
		protected ResourceManager resources;

		public StartEndPage(Wizard wizard) : base(wizard)
		{
			resources = new ComponentResourceManager(GetType());
			pbImage = new PictureBox();
			pbImage.Location = new Point(0, 0);
			pbImage.Size = new Size(164, 320);
			pbImage.SizeMode = PictureBoxSizeMode.StretchImage;
			pnPage.Controls.Add(pbImage);
		}
	}
}
