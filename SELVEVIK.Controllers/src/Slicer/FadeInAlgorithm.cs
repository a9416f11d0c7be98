/*
 * Fades a frame sequence in from black by scaling every byte by the frame's position in the
 * sequence. Only the one-list Apply is supported; the two-list form always throws.
 */
using System;
using System.Collections.Generic;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Slicer
{
    public class FadeInAlgorithm : IFadingAlgorithm
    {
        public List<byte[]> Apply(List<byte[]> imagesToFade)
        {
            if (imagesToFade == null)
                throw new ArgumentNullException("imagesToFade");
            // Fewer than two images are rejected, since the factor divides by Count - 1.
            if (imagesToFade.Count <= 1)
                throw new ArgumentException("imagesToFade");

            var result = new List<byte[]>();

            for (var i = 0; i < imagesToFade.Count; i++)
            {
                var currentImage = imagesToFade[i];
                var newImage = new byte[currentImage.Length];

                // The factor runs from 0 (black first frame) to 1 (unchanged last frame), so no
                // clamping is needed. For example, with 3 images the middle one is halved, and 201
                // becomes 100 because the cast truncates.
                var progressInsidePlaylist = (double) i/(imagesToFade.Count - 1);

                for (var j = 0; j < currentImage.Length; j += 3)
                {
                    var old1 = currentImage[j];
                    var old2 = currentImage[j + 1];
                    var old3 = currentImage[j + 2];
                    newImage[j] = (byte) (old1*progressInsidePlaylist);
                    newImage[j + 1] = (byte) (old2*progressInsidePlaylist);
                    newImage[j + 2] = (byte) (old3*progressInsidePlaylist);
                }

                result.Add(newImage);
            }

            return result;
        }

        public List<byte[]> Apply(List<byte[]> framesLeft, List<byte[]> framesRight)
        {
            throw new InvalidOperationException();
        }
    }
}
