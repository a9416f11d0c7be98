/*
 * Measures its content with unlimited space so the content reports its natural size, but asks its
 * own parent only for the available size, using 100 for any infinite dimension. Each arrange pass
 * places the first visual child at the origin at that natural size and stores it in ContentSize,
 * which raises ContentSizeChanged only when the size differs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SELVEVIK.Controls.CustomControls.Zoom
{
    public class ZoomControlContentPresenter : ContentPresenter
    {
        #region Constants

        private const int DefaultContentPresenterSize = 100;

        #endregion //Constants

        #region Events

        public event EventHandler<ContentSizeChangedEventArgs> ContentSizeChanged;

        #endregion //Events

        #region Properties

        public Size ContentSize
        {
            get { return _contentSize; }
            private set
            {
                if (value != _contentSize)
                {
                    _contentSize = value;
                    RaiseContentSizeChangedEvent(new ContentSizeChangedEventArgs { NewSize = _contentSize });
                }
            }
        }

        #endregion //Properties

        #region Methods

        protected override Size MeasureOverride(Size constraint)
        {
            // The result is discarded; the call is made so the child's DesiredSize holds its
            // unconstrained size, which ArrangeOverride reads later.
            base.MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double width = double.IsInfinity(constraint.Width) ? DefaultContentPresenterSize : constraint.Width;
            // For a constraint of (Infinity, 300), the presenter reports (100, 300).
            double height = double.IsInfinity(constraint.Height) ? DefaultContentPresenterSize : constraint.Height;
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var contentElement = VisualChildrenCount > 0 ? VisualTreeHelper.GetChild(this, 0) as UIElement : null;
            if (contentElement == null)
            {
                return arrangeBounds;
            }

            ContentSize = contentElement.DesiredSize;
            // The child's rect starts at the origin and ignores arrangeBounds, so content larger
            // than the presenter extends past it.
            contentElement.Arrange(new Rect(contentElement.DesiredSize));

            return arrangeBounds;
        }

        #endregion //Methods

        #region Event Raisers

        public void RaiseContentSizeChangedEvent(ContentSizeChangedEventArgs e)
        {
            var contentSizeChanged = ContentSizeChanged;
            if (contentSizeChanged != null)
            {
                contentSizeChanged(this, e);
            }
        }

        #endregion //Event Raisers

        #region Data

        private Size _contentSize;

        #endregion //Data
    }
}
