/*
 * An empty class with no data, so only its type can be told apart.
 */
using System.Windows;

namespace SELVEVIK.Controls.UserControls.ContentManagement
{
    public class AlreadyHandledDropObject
    {
        public AlreadyHandledDropObject()
        {
        }
    }
}
