/*
 * After InitializeComponent, the DataContext is cast to DCSMessageBoxViewModel and given
 * SetDialogResult.
 */
namespace WelvaTo.Dialogs
{
    public partial class DCSMessageBox : AsWindow
    {
        #region C'tor

        public DCSMessageBox()
        {
            this.InitializeComponent();

            var model = (DCSMessageBoxViewModel)this.DataContext;
            model.SetUpResultAction(SetDialogResult);
        }

        #endregion
    }
}
