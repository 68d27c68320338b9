/*
 * Draws a move-cursor marker on the element it adorns: a circle of radius 10 with a cross and four
 * arrowheads, centred on a point the caller supplies. The constructor adds the marker to the
 * element's adorner layer. Update sets a new centre, redraws and shows the marker. Remove only
 * collapses it, so the same instance can be shown again later.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace WelvaTo.Behavior
{
    internal class FrameworkElementAdorner : Adorner
    {
        private readonly AdornerLayer _adornerLayer;

        /// <summary>
        /// Centre of the marker, in the adorned element's coordinates; OnRender reads it on each
        /// redraw.
        /// </summary>
        private Point _currentPoint;

        public FrameworkElementAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // The marker must not take focus or mouse hits, so drag and mouse events keep reaching
            // the element underneath it.
            Focusable = false;
            IsHitTestVisible = false;
            // The element needs an adorner layer above it in the visual tree, otherwise there is
            // nothing to add this marker to.
            _adornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
            _adornerLayer.Add(this);
        }

        internal void Update(Point pos)
        {
            _currentPoint = pos;
            // Asks the layer to re-render this element's adorners, so OnRender draws at the new
            // point.
            _adornerLayer.Update(AdornedElement);
            Visibility = Visibility.Visible;
        }

        public void Remove()
        {
            // The adorner stays in the layer and is only hidden; a later Update makes it visible
            // again.
            Visibility = Visibility.Collapsed;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (AdornedElement == null)
            {
                return;
            }
            SolidColorBrush renderBrush = Brushes.Transparent;
            var renderPen = new Pen(new SolidColorBrush(Colors.Black), 1.5);
            drawingContext.DrawEllipse(renderBrush, renderPen, _currentPoint, 10, 10);
            // Never popped, so the half opacity applies to every line drawn after it, while the
            // circle above stays fully opaque.
            drawingContext.PushOpacity(0.5);
            //Cross
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X - 10, _currentPoint.Y),
                                       new Point(_currentPoint.X + 10, _currentPoint.Y));
            // With centre (100,50) the two cross lines run from (90,50) to (110,50) and from
            // (100,40) to (100,60).
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X, _currentPoint.Y - 10),
                                       new Point(_currentPoint.X, _currentPoint.Y + 10));
            //Arrows
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X - 10, _currentPoint.Y),
                                       new Point(_currentPoint.X - 6, _currentPoint.Y + 4));
            // Each arrowhead is two short lines going 4 units back and 4 sideways from a cross
            // end, e.g. (90,50) to (94,54) and to (94,46).
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X - 10, _currentPoint.Y),
                                       new Point(_currentPoint.X - 6, _currentPoint.Y - 4));
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X + 10, _currentPoint.Y),
                                       new Point(_currentPoint.X + 6, _currentPoint.Y + 4));
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X + 10, _currentPoint.Y),
                                       new Point(_currentPoint.X + 6, _currentPoint.Y - 4));
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X, _currentPoint.Y + 10),
                                       new Point(_currentPoint.X - 4, _currentPoint.Y + 6));
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X, _currentPoint.Y + 10),
                                       new Point(_currentPoint.X + 4, _currentPoint.Y + 6));
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X, _currentPoint.Y - 10),
                                       new Point(_currentPoint.X - 4, _currentPoint.Y - 6));
            drawingContext.DrawLine(renderPen, new Point(_currentPoint.X, _currentPoint.Y - 10),
                                       new Point(_currentPoint.X + 4, _currentPoint.Y - 6));
        }
    }
}
