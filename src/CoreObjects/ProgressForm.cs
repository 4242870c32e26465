/*
 * Displays a fixed-size, always-on-top dialog with a caption, a main message, a stage title above
 * a progress bar, and a detail message. Callers first call Initialize with the number of steps.
 * Each IncrementProgress or DecrementProgress call then moves the bar by one step, optionally
 * after SetMessage changes the stage and detail text. Every change calls Refresh so the form
 * repaints at once.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Sage.Install.Sparrow.CoreObjects

{
	/// <summary>
	/// Displays the progress of a multi-step operation.
	/// </summary>

	public class ProgressForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label MainMessage;
		private System.Windows.Forms.GroupBox GroupBox;
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Label CurrentMessage;

		/// <summary>
		/// Required designer variable.
		/// </summary>

		private System.ComponentModel.Container components = null;

		public ProgressForm()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
		}

		public void Initialize (String Caption, String Message, Int32 NumberOfSteps)
		{
			this.Text = Caption;
			this.MainMessage.Text = Message;
			this.GroupBox.Text = "";
			this.ProgressBar.Minimum = 0;
			// Each step spans ten bar units; for example, 5 steps give Maximum 50, and each
			// IncrementProgress adds 10.
			this.ProgressBar.Maximum = NumberOfSteps * 10;
			this.ProgressBar.Value = 0;
			this.Refresh ();
		}

		public void IncrementProgress ()
		{
			// Moves the bar one unit at a time, repainting after each unit; once Value reaches
			// Maximum the remaining units are skipped, so extra calls leave the bar full.
			for (int k = 0; k < 10; k++)
			{
				if (this.ProgressBar.Value < this.ProgressBar.Maximum)
					this.ProgressBar.Increment(1);
				this.ProgressBar.Refresh();
			}
			this.Refresh ();
		}

		public void SetMessage (String Stage, String CurrentMessage)
		{
			this.GroupBox.Text = Stage;
			this.CurrentMessage.Text = CurrentMessage;
			this.Refresh ();
		}

		/// <summary>
		/// The text changes before the bar moves, so the new stage name is visible while the bar
		/// advances.
		/// </summary>
		public void IncrementProgress (String Stage, String CurrentMessage)
		{
			this.SetMessage (Stage, CurrentMessage);
			this.IncrementProgress ();
		}

		public void DecrementProgress ()
		{
			for (int k = 0; k < 10; k++)
			{
				// Stops at zero, so extra decrements leave the bar empty instead of going below
				// Minimum.
				if (this.ProgressBar.Value != 0)
					this.ProgressBar.Increment(-1);
				this.ProgressBar.Refresh();
			}
			this.Refresh ();
		}
		
		public void DecrementProgress (String Stage, String CurrentMessage)
		{
			this.SetMessage (Stage, CurrentMessage);
			this.DecrementProgress ();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProgressForm));
			this.MainMessage = new System.Windows.Forms.Label();
			this.GroupBox = new System.Windows.Forms.GroupBox();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.CurrentMessage = new System.Windows.Forms.Label();
			this.GroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// MainMessage
			// 
			this.MainMessage.Location = new System.Drawing.Point(12, 9);
			this.MainMessage.Name = "MainMessage";
			this.MainMessage.Size = new System.Drawing.Size(486, 39);
			this.MainMessage.TabIndex = 0;
			this.MainMessage.Text = "MainMessage";
			// 
			// GroupBox
			// 
			this.GroupBox.Controls.Add(this.ProgressBar);
			this.GroupBox.Location = new System.Drawing.Point(8, 48);
			this.GroupBox.Name = "GroupBox";
			this.GroupBox.Size = new System.Drawing.Size(486, 42);
			this.GroupBox.TabIndex = 1;
			this.GroupBox.TabStop = false;
			this.GroupBox.Text = "GroupBox";
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(17, 21);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(454, 13);
			this.ProgressBar.TabIndex = 0;
			// 
			// CurrentMessage
			// 
			this.CurrentMessage.Location = new System.Drawing.Point(12, 96);
			this.CurrentMessage.Name = "CurrentMessage";
			this.CurrentMessage.Size = new System.Drawing.Size(483, 43);
			this.CurrentMessage.TabIndex = 2;
			this.CurrentMessage.Text = "CurrentMessage";
			// 
			// ProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(508, 144);
			this.ControlBox = false;
			this.Controls.Add(this.CurrentMessage);
			this.Controls.Add(this.GroupBox);
			this.Controls.Add(this.MainMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ProgressForm";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.ProgressForm_Load);
			this.GroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>

		[STAThread]
		static void Main() 
		{
			// Shows the form on its own without calling Initialize, so the labels keep their
			// designer placeholder text.
			Application.Run(new ProgressForm());
		}

		private void ProgressForm_Load(object sender, System.EventArgs e)
		{

		}
	}
}
