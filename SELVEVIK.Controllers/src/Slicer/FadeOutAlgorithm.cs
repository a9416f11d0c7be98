namespace SELVEVIK.Controllers.Slicer {

  using System;

  using System.Collections.Generic;



  /// <summary>

  ///   Fade out algorithm. Fades a single list of images linearly to black.

  /// </summary>

  public class FadeOutAlgorithm : IFadingAlgorithm {

    /// <summary>

    ///   Applies the fading to the images.

    /// </summary>

    /// <param name="imagesToFade"> The images to fade. </param>

    /// <returns> The list of images, with fading applied. </returns>

    public List<byte[]> Apply(List<byte[]> imagesToFade) {

      // A null list is rejected before any work is done, so no partial result is ever built.
      if (imagesToFade == null) {

        throw new ArgumentNullException("imagesToFade");

      }



      // The weight divides by Count - 1, so at least two frames are needed to run from full
      // brightness down to black.
      if (imagesToFade.Count <= 1) {

        throw new ArgumentException("imagesToFade");

      }



      var resultImageList = new List<byte[]>();



      // The first frame keeps weight 1 and the last gets 0. With 5 frames the weights are 1, 0.75,
      // 0.5, 0.25 and 0.
      for (var imageListIndex = 0; imageListIndex < imagesToFade.Count; imageListIndex++) {

        var currentImage = imagesToFade[imageListIndex];

        var resultImage = new byte[currentImage.Length];



        // Determine linear weight factor for the current picture:

        var weight = 1.0 - imageListIndex / (imagesToFade.Count - 1.0);



        // Apply weight factors for each separate byte. Equal for each pixel.

        for (var j = 0; j < currentImage.Length; j += 3) {

          var pixelOfRightPart1 = currentImage[j];

          var pixelOfRightPart2 = currentImage[j + 1];

          var pixelOfRightPart3 = currentImage[j + 2];



          // The cast truncates toward zero: 200 * 0.75 gives 150, and 255 * 0.3 gives 76.5, which
          // is stored as 76.
          resultImage[j] = (byte) (pixelOfRightPart1 * weight);

          resultImage[j + 1] = (byte) (pixelOfRightPart2 * weight);

          resultImage[j + 2] = (byte) (pixelOfRightPart3 * weight);

        }



        resultImageList.Add(resultImage);

      }



      return resultImageList;

    }



    /// <summary>

    ///   This combination of fading algorithm and image lists is impossible. Use the other Apply function.

    /// </summary>

    /// <param name="framesLeft"> The frames left. </param>

    /// <param name="framesRight"> The frames right. </param>

    /// <returns> </returns>

    /// <exception cref="System.InvalidOperationException"> </exception>

    public List<byte[]> Apply(List<byte[]> framesLeft, List<byte[]> framesRight) {

      // Fading out works on one sequence only, so this two-list overload always throws.
      throw new InvalidOperationException();

    }

  }

}
