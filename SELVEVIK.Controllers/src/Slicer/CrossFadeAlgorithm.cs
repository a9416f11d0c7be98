/*
 * Blends two equally long frame sequences into one, frame by frame, moving linearly from the left
 * sequence to the right. Frames are byte arrays read three bytes at a time, one colour triple per
 * pixel. Only the two-list Apply is supported; the one-list form always throws.
 */
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Slicer
{
    public class CrossFadeAlgorithm : IFadingAlgorithm
    {
        public List<byte[]> Apply(List<byte[]> imagesToFade)
        {
            throw new InvalidOperationException();
        }

        public List<byte[]> Apply(List<byte[]> framesLeft, List<byte[]> framesRight)
        {
            if (framesLeft == null)
                throw new ArgumentNullException("framesLeft");

            if (framesRight == null)
                throw new ArgumentNullException("framesRight");

            if (framesLeft.Count != framesRight.Count)
                throw new ArgumentException("Crossfade can only be applied to lists of equal amount of images.");

            // At least two frames are needed, because the weight divides by Count - 1, which would
            // be zero for one frame.
            if (framesLeft.Count <= 1)
                throw new ArgumentException("Crossfade can only be applied to lists with at least 2 images.");

            var result = new List<byte[]>();

            for (var i = 0; i < framesLeft.Count; i++)
            {
                var currentLeft = framesLeft[i];
                var currentRight = framesRight[i];

                // Output length follows the left frame. Each right frame must be at least as long,
                // and lengths are expected to be multiples of three.
                var newFrame = new byte[currentLeft.Length];

                // Weight of the right frame: 0 for the first frame, 1 for the last. For example,
                // with 5 frames, frame 2 gets 0.5, so left 200 and right 100 give 150.
                var progressInsidePlaylist = (double)i / (framesLeft.Count - 1);
                var notProgress = 1 - progressInsidePlaylist;

                for (var j = 0; j < currentLeft.Length; j += 3)
                {
                    double newRed = currentLeft[j] * notProgress + currentRight[j] * progressInsidePlaylist;
                    double newGreen = currentLeft[j + 1] * notProgress + currentRight[j + 1] * progressInsidePlaylist;
                    double newBlue = currentLeft[j + 2] * notProgress + currentRight[j + 2] * progressInsidePlaylist;

                    // Math.Min caps the value at 255 before the cast, which then truncates any
                    // fraction.
                    newFrame[j] = (byte)(Math.Min(newRed, byte.MaxValue));
                    newFrame[j + 1] = (byte)(Math.Min(newGreen, byte.MaxValue));
                    newFrame[j + 2] = (byte)(Math.Min(newBlue, byte.MaxValue));
                }

                result.Add(newFrame);
            }

            return result;
        }
    }
}
