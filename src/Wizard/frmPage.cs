/*
 * Modal dialog that steps through Pages and shows each page's title and description, with a text
 * box for the value of its variable. The caller must set Pages and CustomVariables before showing
 * it. OnLoad starts at page 1, and each Next or Previous first stores the box's text under the
 * current page's variable, so values survive moving back and forth. Going past the last page
 * closes with OK; the Cancel button closes with Cancel through its DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Norvilin.TemplateManager
{
	internal class frmPage : System.Windows.Forms.Form
	{
		public StringStringDictionary CustomVariables;
		public PageCollection Pages;
		/// <summary>
		/// CurPageNo is 1-based; Pages is indexed with CurPageNo - 1.
		/// </summary>
		public Int32 CurPageNo;
		public Int32 LastPageNo;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.TextBox textValue;
		private System.Windows.Forms.Button cmbCancel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label labelLogo;
		private System.Windows.Forms.Button cmbNext;
		private System.Windows.Forms.Button cmbPrevious;
		private System.Windows.Forms.Label labelPage;

		private System.ComponentModel.Container components = null;

		public frmPage()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelPage = new System.Windows.Forms.Label();
			this.labelLogo = new System.Windows.Forms.Label();
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.textValue = new System.Windows.Forms.TextBox();
			this.cmbCancel = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.cmbNext = new System.Windows.Forms.Button();
			this.cmbPrevious = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.labelPage);
			this.panel1.Controls.Add(this.labelLogo);
			this.panel1.Controls.Add(this.labelTitle);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(472, 49);
			this.panel1.TabIndex = 0;
			// 
			// labelPage
			// 
			this.labelPage.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.labelPage.Location = new System.Drawing.Point(7, 0);
			this.labelPage.Name = "labelPage";
			this.labelPage.Size = new System.Drawing.Size(319, 14);
			this.labelPage.TabIndex = 2;
			this.labelPage.Text = "Page";
			// 
			// labelLogo
			// 
			this.labelLogo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.labelLogo.BackColor = System.Drawing.Color.Transparent;
			this.labelLogo.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelLogo.Location = new System.Drawing.Point(332, 0);
			this.labelLogo.Name = "labelLogo";
			this.labelLogo.Size = new System.Drawing.Size(140, 42);
			this.labelLogo.TabIndex = 1;
			this.labelLogo.Text = "<Logo>";
			this.labelLogo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTitle
			// 
			this.labelTitle.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.labelTitle.Location = new System.Drawing.Point(7, 21);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(319, 21);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "<Title>";
			this.labelTitle.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// labelDescription
			// 
			this.labelDescription.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.labelDescription.Location = new System.Drawing.Point(7, 62);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(445, 49);
			this.labelDescription.TabIndex = 2;
			this.labelDescription.Text = "<Description>";
			this.labelDescription.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// textValue
			// 
			this.textValue.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.textValue.Location = new System.Drawing.Point(7, 118);
			this.textValue.Name = "textValue";
			this.textValue.Size = new System.Drawing.Size(445, 20);
			this.textValue.TabIndex = 0;
			this.textValue.Text = "<Value>";
			// 
			// cmbCancel
			// 
			this.cmbCancel.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
			this.cmbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmbCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmbCancel.Location = new System.Drawing.Point(392, 267);
			this.cmbCancel.Name = "cmbCancel";
			this.cmbCancel.Size = new System.Drawing.Size(63, 20);
			this.cmbCancel.TabIndex = 3;
			this.cmbCancel.Text = "Cancel";
			this.cmbCancel.Click += new System.EventHandler(this.cmbCancel_Click);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Black;
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 49);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(472, 1);
			this.panel2.TabIndex = 6;
			// 
			// cmbNext
			// 
			this.cmbNext.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
			this.cmbNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmbNext.Location = new System.Drawing.Point(299, 267);
			this.cmbNext.Name = "cmbNext";
			this.cmbNext.Size = new System.Drawing.Size(73, 20);
			this.cmbNext.TabIndex = 2;
			this.cmbNext.Text = "Next >>";
			this.cmbNext.Click += new System.EventHandler(this.cmbNext_Click);
			// 
			// cmbPrevious
			// 
			this.cmbPrevious.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
			this.cmbPrevious.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmbPrevious.Location = new System.Drawing.Point(219, 267);
			this.cmbPrevious.Name = "cmbPrevious";
			this.cmbPrevious.Size = new System.Drawing.Size(73, 20);
			this.cmbPrevious.TabIndex = 1;
			this.cmbPrevious.Text = "<< Previous";
			this.cmbPrevious.Click += new System.EventHandler(this.cmbPrevious_Click);
			// 
			// frmPage
			// 
			this.AcceptButton = this.cmbNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = true;
			this.CancelButton = this.cmbCancel;
			this.ClientSize = new System.Drawing.Size(472, 294);
			this.Controls.Add(this.cmbPrevious);
			this.Controls.Add(this.cmbNext);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.cmbCancel);
			this.Controls.Add(this.textValue);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.panel1);
			this.MinimumSize = new System.Drawing.Size(300, 220);
			this.Name = "frmPage";
			this.Text = "Wizard Page";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			labelLogo.Text = "Norvilin\nTemplate Manager";

			CurPageNo = 1;
			LastPageNo = Pages.Count;

			InitPage();
		}

		private void cmbNext_Click(object sender, System.EventArgs e)
		{
			// Store the value of the currently visible page
			StorePageValue();
			// Stepping past LastPageNo is the finish path: with 3 pages, Next on page 3 makes
			// CurPageNo 4 and closes with OK.
			CurPageNo++;
			if (CurPageNo <= LastPageNo) {
				// Show new page
				InitPage();
			} else {
				// No new page -> Wizard finished
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void cmbPrevious_Click(object sender, System.EventArgs e)
		{
			// Store the value of the currently visible page
			StorePageValue();
			CurPageNo--;
			InitPage();
		}

		private void cmbCancel_Click(object sender, System.EventArgs e)
		{
		}

		private void InitPage()
		{
			Page pg = Pages[CurPageNo - 1];
			labelPage.Text = "Page " + CurPageNo + "/" + LastPageNo;
			labelTitle.Text = pg.title;
			labelDescription.Text = pg.description;
			// A page seen before shows its stored answer; a new page starts empty.
			if (CustomVariables.Contains(pg.variablename)) {
				textValue.Text = CustomVariables[pg.variablename];
			} else {
				textValue.Text = "";
			}

			if (CurPageNo == LastPageNo) {
				cmbNext.Text = "Finish";
			} else {
				cmbNext.Text = "Next >>";
			}

			if (CurPageNo == 1) {
				cmbPrevious.Enabled = false;
			} else {
				cmbPrevious.Enabled = true;
			}
		}

		private void StorePageValue()
		{
			Page pg = Pages[CurPageNo - 1];
			if (CustomVariables.Contains(pg.variablename)) {
				CustomVariables[pg.variablename] = textValue.Text;
			} else {
				CustomVariables.Add(pg.variablename, textValue.Text);
			}
		}
	}
}
