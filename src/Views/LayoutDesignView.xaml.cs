using System.Windows.Controls;

namespace WelvaTo.Views
{
    /// <summary>
    /// The layout designer: element tree, tab list, tab strip with the canvas, and the places of
    /// the operation panel and the properties panel. Its DataContext is the MainViewModels.
    /// </summary>
    public partial class LayoutDesignView : UserControl
    {
        public LayoutDesignView()
        {
            InitializeComponent();
        }
    }
}
