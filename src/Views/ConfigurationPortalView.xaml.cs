/*
 * Code-behind of a user control whose constructor only loads the content its markup defines.
 */
using System.Windows.Controls;

namespace WelvaTo.Views
{
    public partial class ConfigurationPortalView : UserControl
    {
        public ConfigurationPortalView()
        {
            InitializeComponent();
        }
    }
}
