using System.Drawing;
using System.Windows.Forms;

namespace insthelp
{
	/*
		The dialog shown while Arius is being uninstalled.  UninstallController starts the
		uninstaller when the dialog is shown and closes it when the uninstaller exits, so the
		dialog has no buttons of its own.
	*/
	class SetupForm : Form
	{
		public SetupForm()
		{
			_message = new Label
			{
				Text = "Uninstalling Arius, please wait...",
				AutoSize = true,
				Location = new Point(12, 15)
			};

			_progress = new ProgressBar
			{
				Style = ProgressBarStyle.Marquee,
				Location = new Point(12, 40),
				Size = new Size(300, 20)
			};

			Text = "Arius Setup";
			ClientSize = new Size(324, 75);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Controls.Add(_message);
			Controls.Add(_progress);
		}

		// instance variables for this class
		private readonly Label _message;
		private readonly ProgressBar _progress;
	}
}
