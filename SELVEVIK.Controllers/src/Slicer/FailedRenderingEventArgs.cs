using System;



namespace SELVEVIK.Controllers.Slicer {

  /// <summary>
  /// Parameters for a failed rendering event, carrying only the exception.
  /// </summary>
  public class FailedRenderingEventArgs : EventArgs {

    /// <summary>

    /// Gets or sets the exception thrown.

    /// </summary>

    /// <value>

    /// The exception.

    /// </value>

    public System.Exception Exception { get; set; }

  }

}
