namespace SELVEVIK.Controls.UserControls.ContentManagement
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Carries a playback position, in seconds, when a position change is reported.
    /// </summary>
    public class MediaPlayerControlPositionChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the new position in seconds
        /// </summary>
        public double PositionInSeconds { get; set; }

        #endregion
    }
}
