/*
 * After InitializeComponent, the DataContext is cast to DCSYesNoCancelViewModel and given
 * SetDialogResult.
 */
namespace WelvaTo.Dialogs
{
    public partial class DCSYesNoCancelDialog
    {
        #region C'tor

        public DCSYesNoCancelDialog()
        {
            this.InitializeComponent();

            var model = (DCSYesNoCancelViewModel)this.DataContext;
            model.SetUpResultAction(SetDialogResult);
        }

        #endregion
    }
}
