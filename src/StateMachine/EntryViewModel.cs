/*
 * Presents one data record as a selectable entry whose Fields list holds one AsDataViewModel per
 * item of the record's DataList, in the same order.
 */
using System;
using System.Collections.Generic;
using AS_DynamicCellSUpervisorData;
using ASWpfAppNavigator;


namespace WelvaTo.StateMachine
{
    public class EntryViewModel : ViewModelBase
    {
        private bool _isSelected;

        /// <summary>
        /// The field list is built only once, so items added to DataList afterwards do not appear.
        /// data must not be null.
        /// </summary>
        public EntryViewModel(AS_Data data)
        {
            CurrentEntry = data;
            Id = data.db_ID;
            Fields = new List<AsDataViewModel>();
            foreach (AS_Data dataField in data.DataList)
            {
                Fields.Add(new AsDataViewModel(dataField));
            }
        }

        public AS_Data CurrentEntry { get; set; }
        public Guid Id { get; set; }

        public List<AsDataViewModel> Fields { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            // Raises IsSelected on every set, even when the value has not changed.
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
