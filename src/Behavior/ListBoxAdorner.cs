/*
 * Draws a 2-pixel gray insertion line along the top or bottom edge of one list item while a drag
 * passes over it. The constructor adds the adorner to the given layer straight away. Update asks
 * that layer to draw it again after IsAboveElement or ContainerWidth change, and Remove takes it
 * off the layer.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace WelvaTo.Behavior
{
    /// <summary>
    /// The insertion line drawn above or below a list item while another item is dragged over it.
    /// </summary>
    internal class ListBoxAdorner : Adorner
    {
        private readonly AdornerLayer _adornerLayer;

        public ListBoxAdorner(UIElement i_AdornedElement, AdornerLayer i_Layer)
            : base(i_AdornedElement)
        {
            _adornerLayer = i_Layer;
            // With hit testing off, the line does not catch the mouse, so drag events still reach
            // the item under it.
            IsHitTestVisible = false;
            _adornerLayer.Add(this);
        }

        public bool IsAboveElement { get; set; }

        public double ContainerWidth { get; set; }

        internal void Update()
        {
            _adornerLayer.Update(AdornedElement);
            Visibility = Visibility.Visible;
        }

        public void Remove()
        {
            _adornerLayer.Remove(this);
        }

        protected override void OnRender(DrawingContext i_DrawingContext)
        {
            double y = IsAboveElement ? 0 : AdornedElement.RenderSize.Height;
            // A width of zero or less falls back to the item's own width.
            double width = ContainerWidth > 0 ? ContainerWidth : AdornedElement.RenderSize.Width;
            i_DrawingContext.DrawLine(new Pen(Brushes.Gray, 2), new Point(0, y), new Point(width, y));
        }
    }
}
