/*
 * Wraps a SaveFileDialog for project files and turns the chosen file into a folder and a project
 * name.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;
using SELVEVIK.Controllers.Data;

namespace SELVEVIK.Controls.Windows
{
    /// <summary>
    /// Asks where to save the project. The project is saved in a folder named SelectedName inside
    /// SelectedPath.
    /// </summary>
    public class SaveProjectDialog
    {
        public Window Owner { get; set; }

        public string SelectedPath { get; private set; }

        public string SelectedName { get; private set; }

        public bool? ShowDialog()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "Content Manager Project files (*.lcp)|*.lcp",
                DefaultExt = DataController.ProjectExtension
            };

            var result = saveFileDialog.ShowDialog(Owner);
            // The selection is stored only on confirmation, so a cancelled dialog leaves
            // SelectedPath and SelectedName as they were, or null if never confirmed;
            // C:\Shows\Spring.lcp gives C:\Shows and Spring.
            if (result == true)
            {
                SelectedPath = Path.GetDirectoryName(saveFileDialog.FileName);
                SelectedName = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
            }

            return result;
        }
    }
}
