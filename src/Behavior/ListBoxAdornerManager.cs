/*
 * Keeps at most one ListBoxAdorner on a shared adorner layer and replaces it only when the target
 * element or its above/below side changes. Clear removes the current adorner and marks it stale,
 * so the next Update always builds a new one.
 */
using System.Windows;
using System.Windows.Documents;

namespace WelvaTo.Behavior
{
    internal class ListBoxAdornerManager
    {
        private ListBoxAdorner _adorner;
        private readonly AdornerLayer _adornerLayer;
        private bool _shouldCreateNewAdorner;

        internal ListBoxAdornerManager(AdornerLayer i_Layer)
        {
            _shouldCreateNewAdorner = false;
            _adornerLayer = i_Layer;
        }

        internal void Update(UIElement i_AdornedElement, bool i_IsAboveElement, double i_Width)
        {
            // Same element and same side with a live adorner means nothing changes, so the old one
            // is kept.
            if (_adorner != null && !_shouldCreateNewAdorner && _adorner.AdornedElement != null &&
                Equals(_adorner.AdornedElement, i_AdornedElement) && _adorner.IsAboveElement == i_IsAboveElement)
            {
                return;
            }
            Clear();
            _adorner = new ListBoxAdorner(i_AdornedElement, _adornerLayer) { IsAboveElement = i_IsAboveElement };
            _adorner.Update();
            // The width is set 20 smaller than the width given, e.g. 300 becomes 280.
            _adorner.ContainerWidth = i_Width - 20;
            _shouldCreateNewAdorner = false;
        }

        internal void Clear()
        {
            if (_adorner != null)
            {
                _adorner.Remove();
                // The field still holds the removed adorner; this flag keeps the early return in
                // Update from reusing it.
                _shouldCreateNewAdorner = true;
            }
        }
    }
}
