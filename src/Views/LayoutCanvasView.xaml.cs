using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelvaTo.Utilities;
using WelvaTo.ViewModels;

namespace WelvaTo.Views
{
    /// <summary>
    /// The canvas of the selected layout tab.
    /// </summary>
    public partial class LayoutCanvasView : UserControl
    {
        public LayoutCanvasView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The canvas is the element the layout's picture is taken of.
        /// </summary>
        private void CanvasGrid_Loaded(object sender, RoutedEventArgs e)
        {
            ScreenCaptureHelper.CurrentElement = CanvasGrid;
        }

        /// <summary>
        /// A click selects the element under the mouse, with Ctrl in addition to those selected;
        /// a click beside the elements selects none.
        /// </summary>
        private void CanvasGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CanvasViewModel canvas = DataContext as CanvasViewModel;
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            if (canvas != null)
            {
                canvas.Select(source == null ? null : source.DataContext as CItemViewModel, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
            }
        }
    }
}
