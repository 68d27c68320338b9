/*
 * Image dialog code-behind: after InitializeComponent it casts the DataContext to
 * DCSImageViewModel and registers SetDialogResult, through which the view model sets the dialog's
 * result.
 */
using System.Windows;
using WelvaTo.Utilities;

namespace WelvaTo.Dialogs
{
    /// <summary>
    /// Interaction logic for DCSImageDialog.xaml
    /// </summary>
    public partial class DCSImageDialog
    {
        #region constructor

        public DCSImageDialog()
        {
            InitializeComponent();
            var viewModel = (DCSImageViewModel)DataContext;
            viewModel.SetUpResultAction(SetDialogResult);
        }

        #endregion
    }
}
