using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SELVEVIK.Controls.CustomControls.Zoom
{
    /// <summary>
    /// Shows its content scaled to fit the control (Fill) or at its own size (Original). The
    /// template holds a ZoomControlContentPresenter named PART_Presenter, which reports the
    /// content's natural size.
    /// </summary>
    public class ZoomControl : ContentControl
    {
        /// <summary>
        /// Changing Mode recomputes the scale at once.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(ZoomModes), typeof(ZoomControl),
            new UIPropertyMetadata(ZoomModes.Fill, (d, e) => ((ZoomControl)d).UpdateZoom()));

        private ZoomControlContentPresenter presenter;

        static ZoomControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZoomControl), new FrameworkPropertyMetadata(typeof(ZoomControl)));
        }

        public ZoomModes Mode
        {
            get { return (ZoomModes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // When the template is applied again, the old presenter is unhooked so it no longer
            // drives the zoom.
            if (presenter != null)
            {
                presenter.ContentSizeChanged -= OnContentSizeChanged;
            }

            presenter = GetTemplateChild("PART_Presenter") as ZoomControlContentPresenter;
            if (presenter != null)
            {
                presenter.ContentSizeChanged += OnContentSizeChanged;
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateZoom();
        }

        private void OnContentSizeChanged(object sender, ContentSizeChangedEventArgs e)
        {
            UpdateZoom();
        }

        private void UpdateZoom()
        {
            // A zero content size would divide by zero, so the scale stays as it is until the
            // presenter reports a real size.
            if (presenter == null || presenter.ContentSize.Width <= 0 || presenter.ContentSize.Height <= 0)
            {
                return;
            }

            // Fill takes the smaller ratio so the whole content fits with its aspect kept; a
            // 400x300 control with 800x400 content gives min(0.5, 0.75) = 0.5.
            var zoom = Mode == ZoomModes.Fill
                ? Math.Min(ActualWidth / presenter.ContentSize.Width, ActualHeight / presenter.ContentSize.Height)
                : 1.0;
            presenter.RenderTransform = new ScaleTransform(zoom, zoom);
        }
    }
}
