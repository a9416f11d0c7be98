using System;
using System.Windows;

namespace SELVEVIK.Controls.Windows
{
    /// <summary>
    /// Shows an exception's message to the user.
    /// </summary>
    public static class ErrorDialog
    {
        public static void Show(string caption, Exception exception)
        {
            MessageBox.Show(Application.Current.MainWindow, exception.Message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
