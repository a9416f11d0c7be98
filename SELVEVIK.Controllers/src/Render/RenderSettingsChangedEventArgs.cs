/*
 * Event data handing subscribers one RenderSettings value, assigned by the constructor; the
 * property has no public setter.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Render
{
    public class RenderSettingsChangedEventArgs : EventArgs
    {
        public RenderSettings RenderSettings { get; private set; }

        public RenderSettingsChangedEventArgs(RenderSettings settings)
        {
            RenderSettings = settings;
        }
    }
}
