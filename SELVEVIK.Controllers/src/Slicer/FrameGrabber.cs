using System;
using System.ComponentModel;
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

        /// <summary>
        /// Decoding runs on a background thread, so every event is raised on that thread and not on
        /// the caller's.
        /// </summary>
        public void Grab()
        {
            new Thread(GrabFrames) { IsBackground = true, Name = "FrameGrabber" }.Start();
        }

        public void Cancel()
        {
            lock (sync)
            {
                // Once the grab has finished, the process is already disposed, so a late Cancel
                // does nothing.
                if (finished)
                    return;
                cancelled = true;
                // Kill throws when the process has already exited or cannot be stopped; either way
                // the grab is ending, so both are ignored.
                try { process?.Kill(); } catch (InvalidOperationException) { } catch (Win32Exception) { }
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
                var info = FFmpeg.ProbeEntries(location);
                int width = int.Parse(info["width"]), height = int.Parse(info["height"]);
                // avg_frame_rate is preferred and r_frame_rate is the fallback; when both are
                // unknown ("0/0"), 25 is used.
                var frameRate = KnownRate(info["avg_frame_rate"]) ?? KnownRate(info["r_frame_rate"]) ?? "25";
                double duration;
                // A missing or unparseable duration leaves TotalDuration at 0.
                TotalDuration = double.TryParse(info.ContainsKey("duration") ? info["duration"] : null, NumberStyles.Float, CultureInfo.InvariantCulture, out duration) ? duration : 0;
                // Seconds per frame; a rate of 25 gives 0.04.
                var frameDuration = 1 / FFmpeg.ParseRate(frameRate);

                // This check shares Cancel's lock, so a cancel made while probing stops ffmpeg
                // from starting at all; the return still runs the finally and raises
                // GrabbedCancelled.
                lock (sync)
                {
                    if (cancelled)
                        return;
                    // Forcing the probed rate and size makes every frame exactly width * height *
                    // 3 bytes, and bgr24 matches the byte order of Format24bppRgb in memory.
                    process = FFmpeg.Start("ffmpeg", string.Format("-v error -nostdin -i \"{0}\" -an -r {1} -s {2}x{3} -f rawvideo -pix_fmt bgr24 -", location, frameRate, width, height));
                }

                var stream = process.StandardOutput.BaseStream;
                // One frame, for example 1920 x 1080 x 3 = 6,220,800 bytes.
                var buffer = new byte[width * height * 3];
                while (!cancelled && ReadFully(stream, buffer))
                {
                    var frame = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                    var data = frame.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                    // Bitmap rows are padded to Stride, a multiple of 4, while raw rows are not,
                    // so each row is copied on its own; at width 1 a row holds 3 bytes but Stride
                    // is 4.
                    for (var y = 0; y < height; y++)
                        Marshal.Copy(buffer, y * width * 3, data.Scan0 + y * data.Stride, width * 3);
                    frame.UnlockBits(data);
                    // A new Bitmap goes out with each frame and the grabber keeps no reference to
                    // it, so the handler owns it.
                    FrameGrabbed?.Invoke(this, new FrameGrabbedEventArgs { Frame = frame, Duration = frameDuration });
                }
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                // Probe, parse and process errors are only traced; the grab still ends with
                // Grabbed or GrabbedCancelled.
                Trace.WriteLine("Frame grabbing of " + location + " stopped: " + ex.Message);
            }
            finally
            {
                bool wasCancelled;
                lock (sync)
                {
                    // Set under the lock so that a Cancel coming later never calls Kill on the
                    // disposed process.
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
        private static string KnownRate(string rate)
        {
            return rate != null && FFmpeg.ParseRate(rate) > 0 ? rate : null;
        }

        private static bool ReadFully(System.IO.Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                // The stream ended before a whole frame arrived, so a trailing partial frame is
                // dropped.
                if (count == 0)
                    return false;
                read += count;
            }
            return true;
        }
    }
}
