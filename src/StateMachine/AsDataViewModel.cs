/*
 * Wraps one data field for display, working out its name and value text once at construction. data
 * must not be null, and later changes to it are not picked up.
 */
using AS_DynamicCellSUpervisorData;
using ASWpfAppNavigator;
using WelvaTo.Utilities;


namespace WelvaTo.StateMachine
{
    public class AsDataViewModel : ViewModelBase
    {
        public AsDataViewModel(AS_Data data)
        {
            Current = data;
            DisplayName = data.Name;
            DisplayValue = Utility.GetDisplayValue(data);
        }

        public AS_Data Current { get; set; }

        public string DisplayName { get; set; }

        public string DisplayValue { get; set; }
    }
}
