/*
 * Opens the state editor window. It passes the create-or-edit flag to the view model and wires
 * SetDialogResult, so the view model's commands can close the window.
 */
using System.Windows;
using ASWpfAppNavigator;

namespace WelvaTo.StateMachineDialogs
{
    /// <summary>
    /// Interaction logic for DCSStateDialog.xaml
    /// </summary>
    public partial class DCSStateDialog : AsWindow
    {
        public DCSStateDialog(bool isCreate)
        {
            InitializeComponent();
            DCSStateViewModel viewModel = (DCSStateViewModel)DataContext;
            viewModel.IsCreate = isCreate;
            viewModel.SetUpResultAction(SetDialogResult);
        }
    }
}
