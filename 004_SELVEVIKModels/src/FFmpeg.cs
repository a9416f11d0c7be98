using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;

namespace SELVEVIK.Models
{
    /// <summary>
    /// Runs the ffmpeg and ffprobe programs (found on the PATH). This is the one place that starts them.
    /// </summary>
    public static class FFmpeg
    {
        /// <summary>
        /// Starts a tool ("ffmpeg" or "ffprobe") with its standard output redirected; read it as bytes through
        /// StandardOutput.BaseStream. Standard error is drained in the background, so the tool never blocks on it.
        /// </summary>
        public static Process Start(string tool, string arguments)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(tool, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Runs a tool to its end and returns its standard output as text.
        /// </summary>
        public static string Run(string tool, string arguments)
        {
            using (var process = Start(tool, arguments))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Reads the duration, frame rate and resolution of a media file's first video stream. Returns whether the
        /// file holds a video stream that ffprobe can read; the out values are zero or empty otherwise.
        /// </summary>
        public static bool Probe(string location, out TimeSpan duration, out string framesPerSecond, out Size resolution)
        {
            duration = TimeSpan.Zero;
            framesPerSecond = "0";
            resolution = Size.Empty;

            var output = Run("ffprobe", string.Format("-v error -select_streams v:0 -show_entries stream=width,height,avg_frame_rate:format=duration -of default=noprint_wrappers=1 \"{0}\"", location));
            int width = 0, height = 0;
            double seconds = 0;
            foreach (var line in output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = line.Split('=');
                if (pair.Length != 2) continue;
                switch (pair[0])
                {
                    case "width": int.TryParse(pair[1], out width); break;
                    case "height": int.TryParse(pair[1], out height); break;
                    case "duration": double.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds); break;
                    case "avg_frame_rate":
                        // A rate such as 30000/1001 is shown as 29.97.
                        var fraction = pair[1].Split('/');
                        double numerator, denominator;
                        if (fraction.Length == 2 && double.TryParse(fraction[0], NumberStyles.Float, CultureInfo.InvariantCulture, out numerator)
                            && double.TryParse(fraction[1], NumberStyles.Float, CultureInfo.InvariantCulture, out denominator) && denominator > 0)
                        {
                            framesPerSecond = Math.Round(numerator / denominator, 2).ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                }
            }

            if (width <= 0 || height <= 0 || seconds <= 0)
            {
                framesPerSecond = "0";
                return false;
            }

            duration = TimeSpan.FromSeconds(seconds);
            resolution = new Size(width, height);
            return true;
        }
    }
}
