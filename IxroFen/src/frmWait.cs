using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxroFen
{
	/// <summary>
	/// Small modeless window that shows one message while a long job runs on the UI thread. The
	/// caller shows it, pumps messages once (Application.DoEvents or Refresh), and closes it when done.
	/// </summary>
	public class frmWait : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.ComponentModel.Container components = null;

		public frmWait(string Message)
		{
			InitializeComponent();
			lblMessage.Text = Message;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null) components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.Color.Transparent;
			this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblMessage.Location = new System.Drawing.Point(0, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Padding = new System.Windows.Forms.Padding(12);
			this.lblMessage.Size = new System.Drawing.Size(360, 96);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// frmWait
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClientSize = new System.Drawing.Size(360, 96);
			this.ControlBox = false;
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmWait";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = Application.ProductName;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}

namespace U4_AccountAnalyser
{
	using IxroFen;

	/// <summary>
	/// Shows and closes a frmWait around a job that blocks the UI thread.
	/// </summary>
	public class U4_Wait
	{
		private frmWait WaitForm = null;

		public void ShowWaitForm(string Caption, string Text)
		{
			EndWaitForm();
			WaitForm = new frmWait(Text);
			WaitForm.Text = Caption;
			WaitForm.Show();
			// The job that follows does not pump messages, so the window is painted now.
			WaitForm.Refresh();
		}

		public void EndWaitForm()
		{
			if (WaitForm == null) return;
			WaitForm.Close();
			WaitForm.Dispose();
			WaitForm = null;
		}
	}
}
