/*
 * The DataContext set after InitializeComponent is cast to DCSLabelViewModel, and SetDialogResult
 * is handed to it.
 */
namespace WelvaTo.Dialogs
{
    public partial class DCSLabelDialog : AsWindow
    {
        #region C'tor

        public DCSLabelDialog()
        {
            this.InitializeComponent();

            var model = (DCSLabelViewModel)this.DataContext;
            model.SetUpResultAction(SetDialogResult);
        }

        #endregion
    }
}
