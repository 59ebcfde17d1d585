/*
 * Dialog form used by Message: it holds a read-only rich text box for the message, four icon
 * pictures stacked at the same spot, and three buttons whose visibility and position the layout
 * methods set. A private close flag gates the Closing event, and each button handler sets the
 * DialogResult that ShowDialog returns.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace CopeControls
{
	internal class Poruka : Form
	{
		public PictureBox pctQuestion;
		public PictureBox pctWarning;
		public PictureBox pctInfo;
		public RichTextBox txtPoruka;
		public Button btnAbort;
		public Button btnYes;
		public Button btnNo;
		public PictureBox pctError;

		/// <summary>
		/// Stays false until a button is clicked or Yes or YesNoCancel runs; while it is false,
		/// Poruka_Closing cancels every attempt to close, including the title-bar close button.
		/// </summary>
		private bool close=false;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		public System.ComponentModel.IContainer components = null;

		public Poruka()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Poruka));
			this.pctQuestion = new System.Windows.Forms.PictureBox();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnAbort = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.pctWarning = new System.Windows.Forms.PictureBox();
			this.pctInfo = new System.Windows.Forms.PictureBox();
			this.pctError = new System.Windows.Forms.PictureBox();
			this.txtPoruka = new System.Windows.Forms.RichTextBox();
			((System.ComponentModel.ISupportInitialize)(this.pctQuestion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pctWarning)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pctInfo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pctError)).BeginInit();
			this.SuspendLayout();
			// 
			// pctQuestion
			// 
			this.pctQuestion.Image = ((System.Drawing.Image)(resources.GetObject("pctQuestion.Image")));
			this.pctQuestion.Location = new System.Drawing.Point(4, 4);
			this.pctQuestion.Name = "pctQuestion";
			this.pctQuestion.Size = new System.Drawing.Size(45, 45);
			this.pctQuestion.TabIndex = 22;
			this.pctQuestion.TabStop = false;
			this.pctQuestion.Visible = false;
			// 
			// btnYes
			// 
			this.btnYes.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.btnYes.Location = new System.Drawing.Point(7, 59);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(75, 23);
			this.btnYes.TabIndex = 0;
			this.btnYes.Text = "Da";
			this.btnYes.Click += new System.EventHandler(this.btnDa_Click);
			// 
			// btnAbort
			// 
			this.btnAbort.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.btnAbort.Location = new System.Drawing.Point(88, 59);
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.Size = new System.Drawing.Size(75, 23);
			this.btnAbort.TabIndex = 2;
			this.btnAbort.Text = "Odustani";
			this.btnAbort.Click += new System.EventHandler(this.btnOdustani_Click);
			// 
			// btnNo
			// 
			this.btnNo.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.btnNo.Location = new System.Drawing.Point(169, 59);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(75, 23);
			this.btnNo.TabIndex = 1;
			this.btnNo.Text = "Ne";
			this.btnNo.Click += new System.EventHandler(this.btnNe_Click);
			// 
			// pctWarning
			// 
			this.pctWarning.Image = ((System.Drawing.Image)(resources.GetObject("pctWarning.Image")));
			this.pctWarning.Location = new System.Drawing.Point(4, 4);
			this.pctWarning.Name = "pctWarning";
			this.pctWarning.Size = new System.Drawing.Size(45, 45);
			this.pctWarning.TabIndex = 6;
			this.pctWarning.TabStop = false;
			this.pctWarning.Visible = false;
			// 
			// pctInfo
			// 
			this.pctInfo.Image = ((System.Drawing.Image)(resources.GetObject("pctInfo.Image")));
			this.pctInfo.Location = new System.Drawing.Point(4, 4);
			this.pctInfo.Name = "pctInfo";
			this.pctInfo.Size = new System.Drawing.Size(45, 45);
			this.pctInfo.TabIndex = 7;
			this.pctInfo.TabStop = false;
			this.pctInfo.Visible = false;
			// 
			// pctError
			// 
			this.pctError.BackColor = System.Drawing.SystemColors.Control;
			this.pctError.Image = ((System.Drawing.Image)(resources.GetObject("pctError.Image")));
			this.pctError.Location = new System.Drawing.Point(4, 4);
			this.pctError.Name = "pctError";
			this.pctError.Size = new System.Drawing.Size(45, 45);
			this.pctError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pctError.TabIndex = 8;
			this.pctError.TabStop = false;
			this.pctError.Visible = false;
			// 
			// txtPoruka
			// 
			this.txtPoruka.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.txtPoruka.BackColor = System.Drawing.SystemColors.Control;
			this.txtPoruka.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtPoruka.Location = new System.Drawing.Point(55, 8);
			this.txtPoruka.Name = "txtPoruka";
			this.txtPoruka.ReadOnly = true;
			this.txtPoruka.Size = new System.Drawing.Size(186, 45);
			this.txtPoruka.TabIndex = 3;
			this.txtPoruka.TabStop = false;
			this.txtPoruka.Text = "";
			this.txtPoruka.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.txtPoruka_LinkClicked);
			// 
			// Poruka
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(250, 88);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnYes,
																		  this.btnAbort,
																		  this.btnNo,
																		  this.pctError,
																		  this.pctWarning,
																		  this.pctQuestion,
																		  this.pctInfo,
																		  this.txtPoruka});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(400, 10000);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(256, 0);
			this.Name = "Poruka";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Poruka_Closing);
			((System.ComponentModel.ISupportInitialize)(this.pctQuestion)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pctWarning)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pctInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pctError)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public void ResizeForm()
		{
			Size s;
			// Width follows the unwrapped text: a preferred width of 180 gives 250, which the
			// 256-to-400 size limits then raise to 256.
			s = txtPoruka.GetPreferredSize(Size.Empty);
			this.Width = s.Width + 70;

			// Height is measured at the text box's anchored width, so wrapped lines are counted;
			// 30 pixels of text gives a client height of 74, which leaves room for the buttons.
			s = txtPoruka.GetPreferredSize(new Size(this.txtPoruka.Width, 0)); 
			this.ClientSize = new Size(this.ClientSize.Width, 44 + s.Height);
		}

		public void SetInfoIcon()
		{
			this.pctInfo.Visible = true;
		}

		public void SetQuestionIcon()
		{
			this.pctQuestion.Visible = true;
		}

		public void SetErrorIcon()
		{
			this.pctError.Visible = true;
		}

		public void SetWarningIcon()
		{
			this.pctWarning.Visible = true;
		}

		public void Yes()
		{
			//ima samo ok
			close = true;
			this.DialogResult = DialogResult.Yes;
			this.btnYes.Visible = true;
			this.btnNo.Visible = false;
			this.btnAbort.Visible = false;
			// With Width 256 and a 75-pixel button, Left is 90.
			this.btnYes.Left = (this.Width - this.btnYes.Width)/2;
			
		}

		/// <summary>
		/// Leaves close false, so this dialog can be closed only by clicking Yes or No.
		/// </summary>
		public void YesNo()
		{
			this.btnYes.Visible = true;
			this.btnNo.Visible = true;
			this.btnAbort.Visible = false;
			
			// The buttons meet at the middle with a 10-pixel gap: Width 256 puts Yes at 48 and No
			// at 128.
			this.btnYes.Left = (this.Width/2 - this.btnYes.Width) - 5;
			this.btnNo.Left = this.btnYes.Right + 5;
			
		}

		public void YesNoCancel()
		{
			this.btnYes.Visible = true;
			this.btnNo.Visible = true;
			this.btnAbort.Visible = true;
			close = true;
			this.DialogResult = DialogResult.Cancel;
			// Width 256 gives Yes at 6, No at 86 and the abort button at 166.
			this.btnYes.Left = (this.Width/2 - this.btnYes.Width) - this.btnYes.Width/2 - 10;
			this.btnNo.Left = this.btnYes.Right + 5;
			this.btnAbort.Left = this.btnNo.Right + 5;
			
		}

		/// <summary>
		/// Setting DialogResult on a modal form ends ShowDialog; close is set first so that the
		/// Closing handler does not cancel.
		/// </summary>
		private void btnNe_Click(object sender, System.EventArgs e)
		{
			close = true;
			this.DialogResult = DialogResult.No;
		}

		private void btnOdustani_Click(object sender, System.EventArgs e)
		{
			close = true;
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnDa_Click(object sender, System.EventArgs e)
		{
			close = true;
			this.DialogResult = DialogResult.Yes;
		}

		private void Poruka_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			
			e.Cancel =!close ;
			
		}

		/// <summary>
		/// Opens the clicked link text through the shell, which starts whatever program the system
		/// associates with it.
		/// </summary>
		private void txtPoruka_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			System.Diagnostics.Process MyProcess = new System.Diagnostics.Process();
				 MyProcess.StartInfo.UseShellExecute = true; 
				 MyProcess.StartInfo.FileName = e.LinkText;
				 MyProcess.Start();
		}
	}
}
