/*
 * Marks an element as a drop target by drawing a circle of radius 5 on each corner. The
 * constructor adds the adorner to the element's adorner layer for good; Update re-renders and
 * shows it, Remove only collapses it, so one instance is shown and hidden repeatedly.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace WelvaTo.Behavior
{
    class TreeViewAdorner : Adorner
    {
        private readonly AdornerLayer _adornerLayer;
        public TreeViewAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            _adornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
            _adornerLayer.Add(this);
        }

        internal void Update()
        {
            _adornerLayer.Update(AdornedElement);
            Visibility = Visibility.Visible;
        }

        public void Remove()
        {
            Visibility = Visibility.Collapsed;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (AdornedElement == null)
                return;
            // Corners come from DesiredSize, not the arranged size.
            Rect r = new Rect(AdornedElement.DesiredSize);

            SolidColorBrush brush = Application.Current.Resources["ApplicationForegroundMaroon"] as SolidColorBrush;
            // Falls back to half-transparent red when the resource is missing or not a
            // SolidColorBrush.
            SolidColorBrush color = brush ?? new SolidColorBrush(Colors.Red) { Opacity = 0.5 };
            Pen p = new Pen(new SolidColorBrush(Colors.White), 1.5);
            drawingContext.DrawEllipse(color, p, r.TopLeft, 5, 5);
            drawingContext.DrawEllipse(color, p, r.TopRight, 5, 5);
            drawingContext.DrawEllipse(color, p, r.BottomLeft, 5, 5);
            drawingContext.DrawEllipse(color, p, r.BottomRight, 5, 5);
        }
    }
}
