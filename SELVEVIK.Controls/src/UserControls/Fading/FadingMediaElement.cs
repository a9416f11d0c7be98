namespace SELVEVIK.Controls.UserControls.Fading
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    #endregion

    /// <summary>
    /// Class used to play back, decode media files and fade in/out.
    /// </summary>
    public class FadingMediaElement : MediaElement
    {
        #region Constants

        /// <summary>
        /// Milliseconds between opacity updates, so a fade advances in ten steps per second.
        /// </summary>
        const double FadeTimerInterval = 100;

        #endregion // Constants

        #region Variables

        /// <summary>
        /// Timer used to determine fade.
        /// </summary>
        private DispatcherTimer fadeTimer;

        /// <summary>
        /// Whether the <see cref="StartedCrossfade"/> event has already been raised.
        /// </summary>
        private bool raisedStartedCrossfadeEvent;

        #endregion // Variables

        #region Properties
        
        /// <summary>
        /// Gets or sets the duration of the fade in (fading from 0% to 100%).
        /// </summary>
        /// <value>
        /// The fade in duration.
        /// </value>
        public TimeSpan FadeInDuration { get; set; }

        /// <summary>
        /// Gets or sets the duration of the fade out duration (fading from 100 to 0%).
        /// </summary>
        /// <value>
        /// The fade out duration.
        /// </value>
        public TimeSpan FadeOutDuration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FadingMediaElement"/> is a cross fade. A cross fade imitates the behavior
        /// the previous and next mediaelement in a queue have. The fadein is done but the fade out is not applied
        /// On top of that, the <see cref="StartedCrossfade"/> event is raised when the fade out has started.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this <see cref="FadingMediaElement"/> is a cross fade; otherwise, <c>false</c>.
        /// </value>
        public bool IsFadeOutCrossfade { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance was playing and therefore can be
        /// deemed as a crossfade candidate. (For example when a song is directly and deliberately cued, but not yet started, this
        /// value is false)
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance was playing; otherwise, <c>false</c>.
        /// </value>
        public bool WasPlaying { get; set; }

        #endregion // Properties

        #region Events

        /// <summary>
        /// Event raised when the fade out has started which is valid when <see cref="IsFadeOutCrossfade"/> is set to true
        /// </summary>
        public event EventHandler StartedCrossfade;

        #endregion // Events

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FadingMediaElement"/> class.
        /// </summary>
        public FadingMediaElement()
        {
            // Zero durations mean no fade in and no fade out until they are set.
            this.FadeInDuration = TimeSpan.Zero;
            this.FadeOutDuration = TimeSpan.Zero;
            this.IsFadeOutCrossfade = false;
            this.raisedStartedCrossfadeEvent = false;
            this.WasPlaying = false;
        }

        #endregion // Constructor

        #region Functions

        /// <summary>
        /// Resets the cross fade status so that StartedCrossfadeEvent can be raised again (valid only when <see cref="IsFadeOutCrossfade"/> is true)
        /// </summary>
        public void ResetCrossfadeStatus()
        {
            this.raisedStartedCrossfadeEvent = false;
        }

        /// <summary>
        /// Starts the playback of media, take fading into account. 
        /// </summary>
        public void PlayMedia()
        {
            // The timer and the MediaEnded handler are created only once, so repeated PlayMedia
            // calls add no duplicate handlers.
            if (this.fadeTimer == null)
            {
                // Create an instance of a System.Windows.Threading.DispatcherTimer
                this.fadeTimer = new DispatcherTimer();

                // Hook the timer's Tick event
                this.fadeTimer.Tick += this.OnFadeTimerTick;

                // Set the timer update interval
                this.fadeTimer.Interval = TimeSpan.FromMilliseconds(FadeTimerInterval);

                // Hook the MediaEnded event.
                this.MediaEnded += (sender, e) =>
                {
                    // Once the media ends the ticks stop, so opacity keeps its last value.
                    this.fadeTimer.Stop();
                };
            }

            // Start the timer
            this.fadeTimer.Start();

            // Starting hidden keeps a fading-in item from showing at full opacity before the first
            // tick.
            if (this.FadeInDuration.TotalMilliseconds > 0)
            {
                this.Opacity = 0;
            }

            this.Play();
            this.WasPlaying = true;
        }

        /// <summary>
        /// Stops the media.
        /// </summary>
        public void StopMedia()
        {
            if (this.fadeTimer != null)
            {
                this.fadeTimer.Stop();    
            }

            // Close releases the media. WasPlaying is cleared so a stopped item is no crossfade
            // candidate, and the crossfade event may fire again on the next play.
            this.Stop();
            this.Close();
            this.WasPlaying = false;
            this.ResetCrossfadeStatus();
        }

        #endregion // Functions

        #region Event Handlers

        /// <summary>
        /// Raises the timer tick event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnFadeTimerTick(object sender, EventArgs e)
        {
            // The length is unknown until the media has opened; ticks before that change nothing.
            if (!this.NaturalDuration.HasTimeSpan)
            {
                return;
            }

            // For a 60 s item with a 5 s fade out, the fade out starts at 55 s and at 57 s opacity
            // is 1 - 2000 / 5000 = 0.6. Fade in is checked first and wins where the ranges
            // overlap; with a 2 s fade in, 0.5 s gives opacity 0.25.
            TimeSpan fadeOutStart = this.NaturalDuration.TimeSpan - this.FadeOutDuration;

            //// If we're inside the fade in duration
            //// then calculate the value for opacity to use. As soon as we find
            //// the correct value simply exit the function, since the rest
            //// of the code is not interesting anymore.
            if (this.Position < this.FadeInDuration)
            {
                // The percentage of the position on the fade in against
                // the duration of the fade in.
                this.Opacity = this.Position.TotalMilliseconds / this.FadeInDuration.TotalMilliseconds;
                
                return;
            }

            // If we're in between the fade out
            // and the fade in then we're not in
            // any of those ranges so opacity should be full
            if (this.Position < fadeOutStart)
            {
                this.Opacity = 1;
                return;
            }

            // We are now in the range between
            // the start of the fade out and the total
            // duration of this media source.
            // This means that we should use the full
            // opacity minus the part that has been faded out
            // at this point.

            this.Opacity = 1 - ((this.Position - fadeOutStart).TotalMilliseconds / this.FadeOutDuration.TotalMilliseconds);

            // Crossfade is started as soon as the fade out duration started
            if (this.IsFadeOutCrossfade && !this.raisedStartedCrossfadeEvent)
            {
                // Set before raising, so the event fires once per play until ResetCrossfadeStatus
                // or StopMedia. Opacity above is lowered whether or not this is a crossfade.
                this.raisedStartedCrossfadeEvent = true;
                this.RaiseStartedCrossfadeEvent(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="StartedCrossfade"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RaiseStartedCrossfadeEvent(EventArgs e)
        {
            // Copied to a local so an unsubscribe between the check and the call cannot leave it
            // null.
            EventHandler handler = this.StartedCrossfade;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion // Event Handlers
    }
}
