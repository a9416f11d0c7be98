/*
 * Holds the values UsernamePasswordDialog collects; both start empty, so a cancelled dialog leaves
 * empty strings.
 */
namespace SELVEVIK.Controls.Windows
{
    public class UsernamePasswordDialogResult
    {
        public string Password { get; set; }

        public string Username { get; set; }

        public UsernamePasswordDialogResult()
        {
            this.Password = string.Empty;
            this.Username = string.Empty;
        }
    }
}
