using System.Windows;
using ASWpfAppNavigator;
using WelvaTo.ViewModels;

namespace WelvaTo.StateMachineDialogs
{
    /// <summary>
    /// Interaction logic for DCSTriggerDialog.xaml
    /// </summary>
    public partial class DCSTriggerDialog : AsWindow
    {
        /// <summary>
        /// Only the result callback is wired here; the trigger controls bind the view model in
        /// XAML.
        /// </summary>
        public DCSTriggerDialog()
        {
            InitializeComponent();
            DCSTriggerViewModel viewModel = (DCSTriggerViewModel)DataContext;
            viewModel.SetUpResultAction(SetDialogResult);
        }
    }
}
