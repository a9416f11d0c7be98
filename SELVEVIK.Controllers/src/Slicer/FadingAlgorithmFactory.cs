namespace SELVEVIK.Controllers.Slicer {
  using System;

  using SELVEVIK.Models;



  /// <summary>

  ///   Instantiates a new fading algorithm based on the fading type specified.

  /// </summary>

  public class FadingAlgorithmFactory : IFadingAlgorithmFactory {

    /// <summary>

    ///   Creates a new fading algorithm.

    /// </summary>

    /// <param name="fadeType"> Type of fade. </param>

    /// <returns> </returns>

    /// <exception cref="System.ArgumentOutOfRangeException"> fadeType </exception>

    public IFadingAlgorithm Create(FadeType fadeType) {

      // Each call returns a new algorithm instance. Any FadeType value not listed here throws
      // ArgumentOutOfRangeException.
      switch (fadeType) {

        case FadeType.CrossFade:

          return new CrossFadeAlgorithm();

        case FadeType.FadeIn:

          return new FadeInAlgorithm();

        case FadeType.FadeOut:

          return new FadeOutAlgorithm();

        default:

          throw new ArgumentOutOfRangeException("fadeType");

      }

    }

  }

}
