using System;



namespace SELVEVIK.Controllers.Slicer {

  /// <summary>

  /// Parameters for the failedFrameGrabbing event.

  /// </summary>

  public class FailedFrameGrabbingPlaylistItemEventArgs : EventArgs {

    /// <summary>

    /// Gets or sets the exception thrown.

    /// </summary>

    /// <value>

    /// The exception.

    /// </value>

    public Exception Exception { get; set; }



    /// <summary>

    /// Gets or sets the elapsed time.

    /// </summary>

    /// <value>

    /// The elapsed time.

    /// </value>

    public TimeSpan ElapsedTime { get; set; }



    /// <summary>

    /// Gets or sets the file location.

    /// </summary>

    /// <value>

    /// The file location.

    /// </value>

    public string FileLocation { get; set; }

  }

}
