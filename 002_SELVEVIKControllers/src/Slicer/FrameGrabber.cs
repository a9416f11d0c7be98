using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Slicer
{
    /// <summary>
    /// Decodes a media file with ffmpeg into 24-bit frames at the video's own size and frame rate.
    /// </summary>
    public class FrameGrabber : IFrameGrabber
    {
        private readonly string location;
        private readonly object sync = new object();
        private Process process;
        private volatile bool cancelled;
        private bool finished;

        public event EventHandler<FrameGrabbedEventArgs> FrameGrabbed;
        public event EventHandler Grabbed;
        public event EventHandler GrabbedCancelled;

        public FrameGrabber(string location)
        {
            this.location = location;
        }

        public double TotalDuration { get; private set; }

        public void Grab()
        {
            new Thread(GrabFrames) { IsBackground = true, Name = "FrameGrabber" }.Start();
        }

        public void Cancel()
        {
            lock (sync)
            {
                if (finished)
                    return;
                cancelled = true;
                try { process?.Kill(); } catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// Stops decoding; a grab still running ends with GrabbedCancelled.
        /// </summary>
        public void Dispose()
        {
            Cancel();
        }

        private void GrabFrames()
        {
            try
            {
                var info = new Dictionary<string, string>();
                foreach (var line in FFmpeg.Run("ffprobe", "-v error -select_streams v:0 -show_entries stream=width,height,avg_frame_rate,r_frame_rate:format=duration -of default=noprint_wrappers=1 \"" + location + "\"").Split('\n'))
                {
                    var pair = line.Trim().Split(new[] { '=' }, 2);
                    if (pair.Length == 2 && !info.ContainsKey(pair[0]))
                        info.Add(pair[0], pair[1]);
                }
                int width = int.Parse(info["width"]), height = int.Parse(info["height"]);
                var frameRate = ParseRate(info["avg_frame_rate"]) ?? ParseRate(info["r_frame_rate"]) ?? "25";
                double duration;
                TotalDuration = double.TryParse(info.ContainsKey("duration") ? info["duration"] : null, NumberStyles.Float, CultureInfo.InvariantCulture, out duration) ? duration : 0;
                var frameDuration = 1 / ParseDouble(frameRate);

                lock (sync)
                {
                    if (cancelled)
                        return;
                    process = FFmpeg.Start("ffmpeg", string.Format("-v error -nostdin -i \"{0}\" -an -r {1} -s {2}x{3} -f rawvideo -pix_fmt bgr24 -", location, frameRate, width, height));
                }

                var stream = process.StandardOutput.BaseStream;
                var buffer = new byte[width * height * 3];
                while (!cancelled && ReadFully(stream, buffer))
                {
                    var frame = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                    var data = frame.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                    for (var y = 0; y < height; y++)
                        Marshal.Copy(buffer, y * width * 3, data.Scan0 + y * data.Stride, width * 3);
                    frame.UnlockBits(data);
                    FrameGrabbed?.Invoke(this, new FrameGrabbedEventArgs { Frame = frame, Duration = frameDuration });
                }
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Frame grabbing of " + location + " stopped: " + ex.Message);
            }
            finally
            {
                bool wasCancelled;
                lock (sync)
                {
                    finished = true;
                    wasCancelled = cancelled;
                    process?.Dispose();
                }
                (wasCancelled ? GrabbedCancelled : Grabbed)?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns a rate such as "30000/1001" as given, or null when it is unknown ("0/0").
        /// </summary>
        private static string ParseRate(string rate)
        {
            return rate != null && ParseDouble(rate) > 0 ? rate : null;
        }

        private static double ParseDouble(string rate)
        {
            var parts = rate.Split('/');
            var value = double.Parse(parts[0], CultureInfo.InvariantCulture);
            return parts.Length == 2 ? value / double.Parse(parts[1], CultureInfo.InvariantCulture) : value;
        }

        private static bool ReadFully(System.IO.Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                    return false;
                read += count;
            }
            return true;
        }
    }
}
