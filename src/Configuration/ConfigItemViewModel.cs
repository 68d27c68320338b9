/*
 * Backs one editable row of configuration items: each property setter stores its value and raises
 * a change notification by name, and a comparer orders rows by item name. The row number is kept
 * as text and the value type starts as STRING.
 */
using System;
using System.Collections.Generic;
using ASWpfAppNavigator;
namespace WelvaTo.Configuration
{
    public class ConfigItemViewModel : ViewModelBase
    {
        private string _count;
        private string _itemName;
        private string _displayName;
        private string _valueType;
        private string _defaultValue;
        private bool _isEditable;

        public ConfigItemViewModel(int rowNumber)
        {
            Count = rowNumber.ToString();
            ValueType = "STRING";
        }

        public string Count
        {
            get { return _count; }
            set
            {
                _count = value;
                OnPropertyChanged("Count");
            }
        }
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
                OnPropertyChanged("ItemName");
            }
        }
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }
        public string ValueType{
            get {return _valueType;}
            set{
                _valueType = value;
                OnPropertyChanged("ValueType");
            }
        }
        public string DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                _defaultValue = value;
                // The case-insensitive CHAR check keeps only the first character, e.g. "abc"
                // becomes "a"; the cut happens only when DefaultValue is set, so switching
                // ValueType to CHAR later leaves a longer value as is.
                if (ValueType.ToUpper() == "CHAR" &&
                    !string.IsNullOrEmpty(_defaultValue) && _defaultValue.Length > 1)
                {
                    _defaultValue = _defaultValue.Substring(0, 1);
                }
                OnPropertyChanged("DefaultValue");
            }
        }
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }
    }
    public class ConfigItemVmComparer : IComparer<ConfigItemViewModel>
    {

        #region IComparer<ConfigItemViewModel> Members

        public int Compare(ConfigItemViewModel x, ConfigItemViewModel y)
        {
            // Null rows sort before any row, and two nulls compare equal.
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            // string.Compare is culture-sensitive and case-sensitive, and a null ItemName sorts
            // before any non-null one.
            return string.Compare(x.ItemName, y.ItemName);


        }

        #endregion
    }
}
