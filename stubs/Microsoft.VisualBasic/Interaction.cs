// Stand-in for the framework's Microsoft.VisualBasic.dll, which Debian's Mono does not ship.
// It holds the one member the utility calls, Interaction.InputBox, as a real Windows Forms prompt.
// Mono loads this assembly from beside the exe in place of the framework's one.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.VisualBasic
{
	/// <summary>
	/// The Interaction module of Microsoft.VisualBasic (InputBox only).
	/// </summary>
	public sealed class Interaction
	{
		private Interaction()
		{
		}

		/// <summary>
		/// Shows a prompt with a text box holding DefaultResponse, and OK and Cancel buttons.
		/// </summary>
		/// <returns>The text when OK is chosen, "" when the prompt is cancelled.</returns>
		public static string InputBox(string Prompt, string Title, string DefaultResponse, int XPos, int YPos)
		{
			Form form = new Form();
			Label label = new Label();
			TextBox textBox = new TextBox();
			Button okButton = new Button();
			Button cancelButton = new Button();

			label.Text = Prompt;
			label.Location = new Point(12, 9);
			label.Size = new Size(360, 60);

			textBox.Text = DefaultResponse;
			textBox.Location = new Point(12, 75);
			textBox.Size = new Size(360, 20);

			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(216, 105);

			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(297, 105);

			form.Text = Title;
			form.ClientSize = new Size(384, 140);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.AcceptButton = okButton;
			form.CancelButton = cancelButton;
			form.Controls.AddRange(new Control[] { label, textBox, okButton, cancelButton });

			if (XPos == -1 && YPos == -1)
			{
				form.StartPosition = FormStartPosition.CenterScreen;
			}
			else
			{
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(XPos, YPos);
			}

			using (form)
			{
				if (form.ShowDialog() == DialogResult.OK)
					return textBox.Text;
				return "";
			}
		}
	}
}
