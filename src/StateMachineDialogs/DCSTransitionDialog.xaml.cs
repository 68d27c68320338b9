/*
 * Opens the transition editor window. It sets the view model's IsCreate flag and gives it
 * SetDialogResult, so accepting or cancelling in the view model sets the window's result.
 */
using System.Windows;
using ASWpfAppNavigator;

namespace WelvaTo.StateMachineDialogs
{
    /// <summary>
    /// Interaction logic for DCSTransitionDialog.xaml
    /// </summary>
    public partial class DCSTransitionDialog : AsWindow
    {
        public DCSTransitionDialog(bool isCreate)
        {
            InitializeComponent();
            DCSTransitionViewModel viewModel = (DCSTransitionViewModel)DataContext;
            viewModel.IsCreate = isCreate;
            viewModel.SetUpResultAction(SetDialogResult);
        }
    }
}
