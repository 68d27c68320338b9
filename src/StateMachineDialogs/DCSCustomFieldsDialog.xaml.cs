/*
 * Wires the dialog's view model to the inherited SetDialogResult, so the view model can set this
 * dialog's result.
 */
namespace WelvaTo.StateMachineDialogs
{
    using System.Windows;
    
    /// <summary>
    /// Interaction logic for DCSCustomFieldsDialog.xaml
    /// </summary>
    public partial class DCSCustomFieldsDialog : AsWindow
    {
        public DCSCustomFieldsDialog()
        {
            this.InitializeComponent();

            // The cast throws if DataContext holds another type.
            var dcVm = (DCSCustomFieldsViewModel)this.DataContext;
            dcVm.SetUpResultAction(SetDialogResult);
        }
    }
}
