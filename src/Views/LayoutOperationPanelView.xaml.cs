using System.Windows.Controls;

namespace WelvaTo.Views
{
    /// <summary>
    /// The commands on the selected layout elements and the tab's background.
    /// </summary>
    public partial class LayoutOperationPanelView : UserControl
    {
        public LayoutOperationPanelView()
        {
            InitializeComponent();
        }
    }
}
