using System.Windows.Controls;

namespace WelvaTo.Views
{
    /// <summary>
    /// The list of the designer's projects; its DataContext is the ProjectPortalViewModel.
    /// </summary>
    public partial class ProjectPortalView : UserControl
    {
        public ProjectPortalView()
        {
            InitializeComponent();
        }
    }
}
