using System.Windows.Controls;

namespace WelvaTo.Views
{
    /// <summary>
    /// The details of the selected project; its DataContext is the ProjectDetailsViewModel.
    /// </summary>
    public partial class ProjectDetailsView : UserControl
    {
        public ProjectDetailsView()
        {
            InitializeComponent();
        }
    }
}
