/*
 * View model for one placed text box: it holds the label, value, size, colour, font styling and
 * editable/enabled flags. Every setter stores its field and then raises a change notification
 * under the property's name. The item constructor copies these values from a DCSUIItemTextBox, and
 * the IDragable members report CViewModelBase as the dragged data type.
 */
using System;
using WelvaTo.Behavior;
using System.Collections.Generic;

using DCSUIComponent;

namespace WelvaTo.ViewModels
{
    public class CTextboxViewModel : CItemViewModel, IDragable
    {
        #region Members

        private string _itemName; // Placed item label or description
        private string _itemValue; // Placed item value

        private int _width;
        private int _height;

        private string _colorCode = "#FF000000"; // Font color of the control
        private int _fontSize = 14; // Font size of the item
        private bool _isBold; // Is the font type for item bold
        private bool _isItalic; // Is the font type for item italic
        private bool _isUnderline; // Is the font type for item underline

        private bool _isEditable;
        private bool _isEnabled;

        #endregion

        #region Public Members
        /// <summary>
        /// Default constructor
        /// </summary>
        public CTextboxViewModel()
        {
            // Setting defaults through the properties raises a notification for each one.
            // IsEnabled starts true while IsEditable stays false.
            FontSize = 14;
            IsBold = false;
            IsItalic = false;
            IsUnderline = false;
            ColorCode = "#FF000000";
            IsEnabled = true;
        }

        #region Accessors & Mutators

        /// <summary>
        /// Assigned only by the item constructor, so it stays null after the parameterless
        /// constructor or when that constructor gets a null item.
        /// </summary>
        public DCSUIItemTextBox CurrentItem
        {
            set;
            get;
        }

        public string ItemName
        {
            set
            {
                _itemName = value;
                // The string passed here must stay equal to the property name, because it names
                // the property that changed; the same holds for every setter below. Notifications
                // fire even when the value is unchanged.
                OnPropertyChanged("ItemName");
            }
            get { return _itemName; }
        }

        public string ItemValue
        {
            set
            {
                _itemValue = value;
                OnPropertyChanged("ItemValue");
            }
            get { return _itemValue; }
        }

        public int Width
        {
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
            get { return _width; }
        }

        public int Height
        {
            set
            {
                _height = value;
                OnPropertyChanged("Height");
            }
            get { return _height; }
        }

        public string ColorCode
        {
            set
            {
                _colorCode = value;
                OnPropertyChanged("ColorCode");
            }
            get { return _colorCode; }
        }

        public int FontSize
        {
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
            get { return _fontSize; }
        }

        public bool IsBold
        {
            set
            {
                _isBold = value;
                OnPropertyChanged("IsBold");
            }
            get { return _isBold; }
        }

        public bool IsItalic
        {
            set
            {
                _isItalic = value;
                OnPropertyChanged("IsItalic");
            }
            get { return _isItalic; }
        }

        public bool IsUnderline
        {
            set
            {
                _isUnderline = value;
                OnPropertyChanged("IsUnderline");
            }
            get { return _isUnderline; }
        }

        public bool IsEditable
        {
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
            get { return _isEditable; }
        }

        public bool IsEnabled
        {
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
            get { return _isEnabled; }
        }

        #endregion
        #endregion

        /// <summary>
        /// This does not chain to the parameterless constructor. A null item therefore leaves
        /// IsEnabled false and the strings null, while ColorCode and FontSize keep their field
        /// initializer values.
        /// </summary>
        public CTextboxViewModel(DCSUIItemTextBox item)
        {
            if (item != null)
            {
                ItemName = item.Name;

                // A value in UIData wins over the item's own value; with UIData present,
                // item.ItemValue is ignored.
                ItemValue = (item.UIData == null) ? item.ItemValue : item.UIData.ItemValue;

                OriginX = item.OriginX;
                OriginY = item.OriginY;

                Width = item.Width;
                Height = item.Height;

                ColorCode = item.TextColor;
                FontSize = item.FontSize;

                IsBold = item.Bold;
                IsItalic = item.Italic;
                IsUnderline = item.Underline;

                IsEditable = item.IsEditable;
                // Enabled state mirrors editability here, read back from the property that was
                // just set.
                IsEnabled = IsEditable;
                // The source item is kept last, so CurrentItem refers to the same object the
                // values were copied from.
                CurrentItem = item;
            }
        }

        /// <summary>
        /// Reports the base view model type rather than CTextboxViewModel, so drag handling sees
        /// this item under that type.
        /// </summary>
        Type IDragable.DataType
        {
            get { return typeof(CViewModelBase); }
        }
        /// <summary>
        /// Removing dragged data does nothing for a text box.
        /// </summary>
        void IDragable.Remove(object data) { }
    }
}
