/*
 * Copies the embedded firmware image into a fixed folder under the temp path and returns its path
 * as a one-element array. Any failure deletes that folder and rethrows; a folder still missing
 * after creation yields null.
 */
using System.IO;

namespace SELVEVIK.Controllers.Firmware
{
    public class FirmwarePreparer : IFirmwarePreparer
    {
        public string[] Prepare()
        {
            string directory;

            try
            {
                directory = Path.Combine(Path.GetTempPath(), "SELVEVIK.Firmware.Phytec");
                Directory.CreateDirectory(directory);

                if (!Directory.Exists(directory))
                {
                    return null;
                }

                // FileMode.Create overwrites an image from an earlier run, and both usings are
                // disposed before the catch runs, so the file is closed when the folder is
                // deleted.
                using (var stream = new FileStream(Path.Combine(directory, "phytec.frm"), FileMode.Create))
                using (var resourceStream = GetType().Assembly.GetManifestResourceStream("SELVEVIK.Controllers.phytec.frm"))
                {
                    if (resourceStream != null)
                    {
                        resourceStream.CopyTo(stream);
                    }
                    else
                    {
                        throw new FileNotFoundException();
                    }
                }
            }
            catch
            {
                RemoveTempDirectory();
                throw;
            }

            return new[]
            {
                Path.Combine(directory, "phytec.frm")
            };
        }

        private static void RemoveTempDirectory()
        {
            try
            {
                // Deletion is recursive, and its errors are swallowed so Prepare rethrows its own
                // exception.
                Directory.Delete(Path.Combine(Path.GetTempPath(), "SELVEVIK.Firmware.Phytec"), true);
            }
            catch
            {
                // ignored
            }
        }
    }
}
