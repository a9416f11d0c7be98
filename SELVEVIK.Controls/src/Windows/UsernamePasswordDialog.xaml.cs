/*
 * Modal username and password prompt. OK, or Return in the password box, copies both fields into
 * UsernamePasswordDialogResult and closes with DialogResult true. Cancel closes with false.
 */
using System.Windows;
using System.Windows.Input;

namespace SELVEVIK.Controls.Windows
{
	/// <summary>
	/// Interaction logic for UsernamePasswordDialog.xaml
	/// </summary>
	public partial class UsernamePasswordDialog
	{
		// Properties
		public UsernamePasswordDialogResult UsernamePasswordDialogResult
		{
			get;
			set;
		}

		// Constructor
		public UsernamePasswordDialog()
		{
			this.InitializeComponent();
			this.UsernamePasswordDialogResult = new UsernamePasswordDialogResult();
			// Puts the caret in the username box when the dialog opens.
			this.txtUsername.Focus();
		}

		private void OnBtnOkClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.UsernamePasswordDialogResult.Password = this.txtPassword.Password;
			this.UsernamePasswordDialogResult.Username = this.txtUsername.Text;
			this.Close();
		}

		private void OnBtnCancelClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void OnTxtPasswordKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Passes null event args, which OnBtnOkClick never reads.
				this.OnBtnOkClick(this, null);
			}
		}
	}
}
