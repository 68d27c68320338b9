using System.Windows.Controls;

namespace WelvaTo.Views
{
    /// <summary>
    /// The properties of the selected layout element.
    /// </summary>
    public partial class PropertyView : UserControl
    {
        public PropertyView()
        {
            InitializeComponent();
        }
    }
}
