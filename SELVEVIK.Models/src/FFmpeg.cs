using System;
using System.Collections.Generic;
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

            int width = 0, height = 0;
            double seconds = 0;
            foreach (var pair in ProbeEntries(location))
            {
                switch (pair.Key)
                {
                    case "width": int.TryParse(pair.Value, out width); break;
                    case "height": int.TryParse(pair.Value, out height); break;
                    case "duration": double.TryParse(pair.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds); break;
                    case "avg_frame_rate":
                        // A rate such as 30000/1001 is shown as 29.97.
                        var rate = ParseRate(pair.Value);
                        if (rate > 0)
                        {
                            framesPerSecond = Math.Round(rate, 2).ToString(CultureInfo.InvariantCulture);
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

        /// <summary>
        /// The width, height and frame rates (avg_frame_rate, r_frame_rate) of a media file's first video stream and
        /// the file's duration, as ffprobe prints them; an entry ffprobe does not print is missing.
        /// </summary>
        public static Dictionary<string, string> ProbeEntries(string location)
        {
            var entries = new Dictionary<string, string>();
            var output = Run("ffprobe", string.Format("-v error -select_streams v:0 -show_entries stream=width,height,avg_frame_rate,r_frame_rate:format=duration -of default=noprint_wrappers=1 \"{0}\"", location));
            foreach (var line in output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = line.Split(new[] { '=' }, 2);
                if (pair.Length == 2 && !entries.ContainsKey(pair[0]))
                {
                    entries.Add(pair[0], pair[1]);
                }
            }

            return entries;
        }

        /// <summary>
        /// The frames per second of a rate such as "30000/1001" or "25"; 0 when it is unknown ("0/0") or unreadable.
        /// </summary>
        public static double ParseRate(string rate)
        {
            var parts = rate.Split('/');
            double numerator, denominator = 1;
            if (parts.Length > 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out numerator)
                || (parts.Length == 2 && !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out denominator)) || denominator <= 0)
            {
                return 0;
            }

            return numerator / denominator;
        }
    }
}
