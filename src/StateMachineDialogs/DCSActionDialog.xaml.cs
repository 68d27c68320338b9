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

            // DataGrid.Columns cannot be bound, so the grid takes the columns the view model
            // builds for the selected table field whenever they change.
            model.ColumnCollection.CollectionChanged += (sender, e) =>
            {
                TableGrid.Columns.Clear();
                foreach (var column in model.ColumnCollection)
                {
                    TableGrid.Columns.Add(column);
                }
            };
        }
        #endregion
    }
}
