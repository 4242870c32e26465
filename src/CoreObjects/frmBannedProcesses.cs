/*
 * Shows the running banned processes of a patch, each with its failure and advice messages, under
 * a title taken from the patch name. Retry closes the dialog with DialogResult.Retry and Exit with
 * DialogResult.Abort; Enter and Esc press them. The handling message below the list depends on how
 * the running processes are to be handled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Sage.Install.Sparrow.Resources;

namespace Sage.Install.Sparrow.CoreObjects

{
	/// <summary>
	/// Lists the banned processes of the patch that are running and lets the user
	/// retry once they are closed, or exit the update.
	/// </summary>

	public class frmBannedProcesses : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox ProcessList;
		private System.Windows.Forms.Label HandlingMessage;
		private System.Windows.Forms.Button RetryButton;
		private System.Windows.Forms.Button ExitButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>

		private System.ComponentModel.Container components = null;

		public frmBannedProcesses(Patch patch)
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();

			this.Text = patch.Name;

			foreach (BannedProcess process in patch.BannedProcesses)
			{
				if (process.IsRunning())
				{
					this.ProcessList.AppendText(process.Name + ": " + process.FailureMessage + "\r\n");
					this.ProcessList.AppendText("    " + process.AdviceMessage + "\r\n");

					// Once any running process is ABORT, TEXT_2 stays, and later processes cannot
					// turn it back to TEXT_1: RETRY then ABORT gives TEXT_1 then TEXT_2, and ABORT
					// then RETRY keeps TEXT_2. With no process running, the label stays blank.
					if (process.GetHandlingType() == BANNED_PROC_HANDLING.ABORT)
						this.HandlingMessage.Text = Messages.BANNED_PROCS_HANDLING_TEXT_2;
					else if (this.HandlingMessage.Text != Messages.BANNED_PROCS_HANDLING_TEXT_2)
						this.HandlingMessage.Text = Messages.BANNED_PROCS_HANDLING_TEXT_1;
				}
			}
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
			this.ProcessList = new System.Windows.Forms.TextBox();
			this.HandlingMessage = new System.Windows.Forms.Label();
			this.RetryButton = new System.Windows.Forms.Button();
			this.ExitButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ProcessList
			// 
			this.ProcessList.Location = new System.Drawing.Point(12, 12);
			this.ProcessList.Multiline = true;
			this.ProcessList.Name = "ProcessList";
			this.ProcessList.ReadOnly = true;
			this.ProcessList.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.ProcessList.Size = new System.Drawing.Size(484, 120);
			this.ProcessList.TabIndex = 0;
			// 
			// HandlingMessage
			// 
			this.HandlingMessage.Location = new System.Drawing.Point(12, 140);
			this.HandlingMessage.Name = "HandlingMessage";
			this.HandlingMessage.Size = new System.Drawing.Size(484, 39);
			this.HandlingMessage.TabIndex = 1;
			// 
			// RetryButton
			// 
			this.RetryButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.RetryButton.Location = new System.Drawing.Point(340, 186);
			this.RetryButton.Name = "RetryButton";
			this.RetryButton.Size = new System.Drawing.Size(75, 23);
			this.RetryButton.TabIndex = 2;
			this.RetryButton.Text = "&Retry";
			// 
			// ExitButton
			// 
			this.ExitButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.ExitButton.Location = new System.Drawing.Point(421, 186);
			this.ExitButton.Name = "ExitButton";
			this.ExitButton.Size = new System.Drawing.Size(75, 23);
			this.ExitButton.TabIndex = 3;
			this.ExitButton.Text = "E&xit";
			// 
			// frmBannedProcesses
			// 
			this.AcceptButton = this.RetryButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ExitButton;
			this.ClientSize = new System.Drawing.Size(508, 221);
			this.Controls.Add(this.ExitButton);
			this.Controls.Add(this.RetryButton);
			this.Controls.Add(this.HandlingMessage);
			this.Controls.Add(this.ProcessList);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmBannedProcesses";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "frmBannedProcesses";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
