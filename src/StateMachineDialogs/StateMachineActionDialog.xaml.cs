namespace WelvaTo.StateMachineDialogs
{
    public partial class DCSActionDialog : AsWindow
    {
        #region C'tor

        public DCSActionDialog() {
            this.InitializeComponent();

            // Requires the XAML DataContext to be a DCSActionViewModel.
            var model = (DCSActionViewModel)this.DataContext;
            model.SetUpResultAction(SetDialogResult);
        }
        #endregion
    }
}
