using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using GeneralSources.Delegates;
using System.Resources;
using System.IO;
using System.Reflection;


namespace WelreDor.GuiElements
{
	#region WhoUses class

	public class WhoUses : System.Windows.Forms.Form 
	{
		private Thread SearchThread;
		private ResourceManager m_ResourceManager;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lbComport;
		private string Comport = "";
		private System.Windows.Forms.Button BtClose;
		private System.Windows.Forms.Label lbMessage;
		private System.Windows.Forms.TextBox tbResult;

		#region WhoUses

		public WhoUses()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private bool isDesignmode()
		{
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
			{
				return true;
			}
			return false;
		}

		public WhoUses(string comport)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			if(!isDesignmode())
			{
				this.Comport = comport;
				lbComport.Text = comport;
				m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
				SearchThread = new System.Threading.Thread(new ThreadStart(SearchThreadMethod));
				SearchThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture; 
				SearchThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture; 	
				SearchThread.Start();
			}
		}


		private void SearchThreadMethod()
		{
			bool IsAborted = false;

			try
			{
				WhoUsesSerialPort.WhoUses me = new WhoUsesSerialPort.WhoUses();
				string result = me.WhoUsesSerialPort(Comport, Path.Combine(Application.StartupPath, "bin"));
				
				// in case of no explanation found
				if(result == "")
				{
					result = m_ResourceManager.GetString("PortNotUsed");
				}
				this.Invoke (
						new DelegateSetControlText(DelegateImplementations.SetControlText),
						new Object[]{this.tbResult,result}
					);				

			}
			catch(Exception ex)
			{
				if(ex is ThreadAbortException)
				{
					IsAborted = true;
					return;
				}

				try
				{
					this.Invoke (
							new DelegateSetControlText(DelegateImplementations.SetControlText),
							new Object[]{this.tbResult,m_ResourceManager.GetString("Error")}
						);				
				}
				catch (Exception)
				{
					IsAborted = true;
					return;
				}


			}
			finally
			{
				try
				{
					if(!IsAborted)
					{
						this.Invoke (
							new DelegateSetControlText(DelegateImplementations.SetControlText),
							new Object[]{this.lbMessage,m_ResourceManager.GetString("Result") + ":"}
							);				
						this.Invoke (
							new DelegateSetControlVisible(DelegateImplementations.SetControlVisible),
							new Object[]{this.tbResult,true}
							);				
					}
				}
				catch(Exception)
				{
				}

			}
		}

		#endregion 


		private void WhoUses_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if ((this.SearchThread != null) && (this.SearchThread.IsAlive))
			{
				this.SearchThread.Abort();
			}
		}

		private void BtClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		#region Dispose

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

		#endregion 

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{

			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WhoUses));
			this.label1 = new System.Windows.Forms.Label();
			this.lbComport = new System.Windows.Forms.Label();
			this.BtClose = new System.Windows.Forms.Button();
			this.lbMessage = new System.Windows.Forms.Label();
			this.tbResult = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lbComport
			// 
			resources.ApplyResources(this.lbComport, "lbComport");
			this.lbComport.Name = "lbComport";
			// 
			// BtClose
			// 
			this.BtClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.BtClose, "BtClose");
			this.BtClose.Name = "BtClose";
			this.BtClose.UseVisualStyleBackColor = true;
			this.BtClose.Click += new System.EventHandler(this.BtClose_Click);
			// 
			// lbMessage
			// 
			resources.ApplyResources(this.lbMessage, "lbMessage");
			this.lbMessage.Name = "lbMessage";
			// 
			// tbResult
			// 
			resources.ApplyResources(this.tbResult, "tbResult");
			this.tbResult.Name = "tbResult";
			this.tbResult.ReadOnly = true;
			// 
			// WhoUses
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.BtClose;
			this.Controls.Add(this.tbResult);
			this.Controls.Add(this.lbMessage);
			this.Controls.Add(this.BtClose);
			this.Controls.Add(this.lbComport);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WhoUses";
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WhoUses_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


	}
	#endregion 

}
