namespace SELVEVIK.Controls.UserControls.Fading
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using Models;

    using Telerik.Windows.Controls;

    #endregion

    /// <summary>
    /// Interaction logic for FadeSettingsControl.xaml
    /// </summary>
    public partial class FadeSettingsControl : UserControl
    {
        #region Properties

        /// <summary>
        /// Dependency property for the <see cref="Type"/> dependency property
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            "Type",
            typeof(FadeType),
            typeof(FadeSettingsControl),
            new UIPropertyMetadata(FadeType.None));

        /// <summary>
        /// Dependency property for the <see cref="AllowedFadeTypes"/> dependency property
        /// </summary>
        public static readonly DependencyProperty AllowedFadeTypesProperty =  DependencyProperty.Register(
            "AllowedFadeTypes",
            typeof(List<FadeType>),
            typeof(FadeSettingsControl),
            new UIPropertyMetadata(new List<FadeType>()));

        /// <summary>
        /// Gets or sets the allowed fade types.
        /// </summary>
        /// <value>
        /// The allowed fade types.
        /// </value>
        public List<FadeType> AllowedFadeTypes
        {
            get
            {
                // The fade type combo box lists exactly these values.
                return (List<FadeType>)this.GetValue(AllowedFadeTypesProperty);
            }

            set
            {
                this.SetValue(AllowedFadeTypesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the fade.
        /// </summary>
        /// <value>
        /// The type of the fade.
        /// </value>
        public FadeType Type
        {
            get
            {
                // Two-way bound to the combo box selection, so picking an entry updates this
                // value; it defaults to FadeType.None.
                return (FadeType)this.GetValue(TypeProperty);
            }

            set
            {
                this.SetValue(TypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the duration set by the user.
        /// </summary>
        /// <value>
        /// The duration of the fade.
        /// </value>
        public TimeSpan Duration
        {
            // Not a dependency property, so it cannot be bound; it reads and writes the numeric
            // box directly, in seconds.
            get
            {
                return this.GetDurationFromMaskedTextBox();
            }

            set
            {
                this.SetDurationInMaskedTextBox(value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum duration for a fade (fade in/out).
        /// </summary>
        /// <value>
        /// The maximum duration.
        /// </value>
        public double MaximumDuration { get; set; }

        /// <summary>
        /// Gets or sets the maximum duration for a cross fade.
        /// </summary>
        /// <value>
        /// The maximum cross fade duration.
        /// </value>
        public double MaximumCrossFadeDuration { get; set; }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FadeSettingsControl"/> class.
        /// </summary>
        public FadeSettingsControl()
        {
            this.InitializeComponent();
        }

        #endregion // Constructor

        #region Functions

        /// <summary>
        /// Sets the seconds of the given <see cref="TimeSpan"/> into the duration box.
        /// </summary>
        /// <param name="value">
        /// The <see cref="TimeSpan"/> to display.
        /// </param>
        private void SetDurationInMaskedTextBox(TimeSpan value)
        {
            this.txtDuration.Value = value.TotalSeconds;
        }

        /// <summary>
        /// Gets the <see cref="TimeSpan"/> from the seconds in the duration box.
        /// </summary>
        /// <returns>
        /// A <see cref="TimeSpan"/> representing the entered seconds.
        /// </returns>
        private TimeSpan GetDurationFromMaskedTextBox()
        {
            // The box value is taken as seconds, so 7.5 gives a duration of 7.5 seconds.
            return TimeSpan.FromSeconds((double)this.txtDuration.Value);
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Fires when the selection of the fade type combobox changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnFadeTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The limit follows the chosen type: a crossfade is capped by
            // MaximumCrossFadeDuration, fade in and fade out by MaximumDuration. Both are 0 until
            // assigned, so they must be set before a type is picked. A cleared selection adds
            // nothing and leaves the limit as it is.
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            this.txtDuration.Maximum = (FadeType)e.AddedItems[0] == FadeType.CrossFade
                                         ? this.MaximumCrossFadeDuration
                                         : this.MaximumDuration;  
        }

        #endregion
    }
}
