/*
 * Computes the CRC-32 of a file by streaming it through a 256-entry table that is built once, when
 * the class is first used; Generate reads 80 KB at a time, so large files are never loaded whole.
 */
using System.IO;
using System.Linq;

namespace SELVEVIK.Services.Web
{
    /// <summary>
    /// CRC-32 (IEEE) of a file, sent with every upload in the crc32 header.
    /// </summary>
    public static class Crc
    {
        /// <summary>
        /// Entry n is byte n after eight shift-and-xor steps with the reflected polynomial, which
        /// lets the main loop handle one byte per lookup.
        /// </summary>
        private static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
        {
            var c = (uint)n;
            for (var k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c;
        }).ToArray();

        public static uint Generate(string path)
        {
            // Starts from all ones and is inverted at the end; for an empty file the loop never
            // runs, so Generate returns 0.
            var crc = 0xFFFFFFFF;
            var buffer = new byte[81920];
            int read;

            using (var stream = File.OpenRead(path))
            {
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (var i = 0; i < read; i++)
                    {
                        crc = Table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                    }
                }
            }

            return ~crc;
        }
    }
}
