/*
 * The view model is read from the DataContext after InitializeComponent and given SetDialogResult,
 * so its Accept and Cancel set this dialog's result.
 */
namespace WelvaTo.Dialogs
{
    /// <summary>
    /// Interaction logic for DCSFrameDialog.xaml
    /// </summary>
    public partial class DCSFrameDialog
    {
        public DCSFrameDialog()
        {
            InitializeComponent();
            var viewModel = (DCSFrameViewModel)DataContext;
            viewModel.SetUpResultAction(SetDialogResult);
        }
    }
}
