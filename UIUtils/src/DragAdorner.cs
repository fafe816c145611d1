/*
 * Draws a live image of the dragged element at a movable offset. UpdatePosition stores the point
 * and makes OnRender draw the image again there.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace UIUtils
{
    public class DragAdorner : Adorner
    {
        private readonly VisualBrush _visualBrush;
        private Point _position;

        public DragAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Kept out of hit testing so mouse and drop events reach the elements under the image.
            IsHitTestVisible = false;
            _visualBrush = new VisualBrush(adornedElement);
        }

        public void UpdatePosition(Point position)
        {
            _position = position;
            InvalidateVisual(); // Re-render
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(_visualBrush, null, new Rect(_position, RenderSize));
        }
    }
}
