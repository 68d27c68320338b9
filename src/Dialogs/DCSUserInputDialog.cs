/*
 * After InitializeComponent, the DataContext is cast to UserInputViewModel and given
 * SetDialogResult.
 */
namespace WelvaTo.Dialogs
{
    public partial class DCSUserInputDialog
    {
        #region C'tor

        public DCSUserInputDialog()
        {
            this.InitializeComponent();

            var model = (UserInputViewModel)this.DataContext;
            model.SetUpResultAction(SetDialogResult);
        }

        #endregion
    }
}
