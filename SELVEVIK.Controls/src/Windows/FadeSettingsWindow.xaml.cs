/*
 * Dialog that edits a fade's type and duration by passing each property straight through to the
 * embedded fadeSettingsControl, so values set before ShowDialog are the control's starting values
 * and values read afterwards are what the user chose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.Windows
{
    /// <summary>
    /// A dialog around FadeSettingsControl: the properties are those of the control.
    /// </summary>
    public partial class FadeSettingsWindow : Window
    {
        public FadeSettingsWindow()
        {
            InitializeComponent();
        }

        public TimeSpan Duration
        {
            get { return fadeSettingsControl.Duration; }
            set { fadeSettingsControl.Duration = value; }
        }

        public FadeType Type
        {
            get { return fadeSettingsControl.Type; }
            set { fadeSettingsControl.Type = value; }
        }

        public double MaximumDuration
        {
            get { return fadeSettingsControl.MaximumDuration; }
            set { fadeSettingsControl.MaximumDuration = value; }
        }

        public double MaximumCrossFadeDuration
        {
            get { return fadeSettingsControl.MaximumCrossFadeDuration; }
            set { fadeSettingsControl.MaximumCrossFadeDuration = value; }
        }

        public List<FadeType> AllowedFadeTypes
        {
            get { return fadeSettingsControl.AllowedFadeTypes; }
            set { fadeSettingsControl.AllowedFadeTypes = value; }
        }

        /// <summary>
        /// Builds a fresh block from the current Type and Duration that is not tied to the dialog;
        /// read it after ShowDialog has returned true.
        /// </summary>
        public FadingBlock GetNewFadingBlock()
        {
            return new FadingBlock { Type = Type, Duration = Duration };
        }

        private void OnBtnOkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
