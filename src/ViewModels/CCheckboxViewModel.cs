namespace WelvaTo.ViewModels
{
    using System;
    using System.Collections.Generic;
    using DCSUIComponent;
    using WelvaTo.Behavior;

    /// <summary>
    /// The checkbox view model.
    /// </summary>
    public class CCheckboxViewModel : CItemViewModel, IDragable
    {
        #region Fields
        /// <summary>
        /// Item Name Private Properties
        /// </summary>
        private string _itemName;

        /// <summary>
        /// Display Name Private Properties
        /// </summary>
        private string _displayName;

        /// <summary>
        /// Flag of being bold
        /// </summary>
        private bool _isBold;

        /// <summary>
        /// Flag of being italic
        /// </summary>
        private bool _isItalic;

        /// <summary>
        /// Flag of being underlined
        /// </summary>
        private bool _isUnderline;

        /// <summary>
        /// Flag of being enable
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// Status of check button
        /// </summary>
        private bool _status = true;

        /// <summary>
        /// Color Code String
        /// </summary>
        private string _colorCode = "#FF000000";

        /// <summary>
        /// Size of font
        /// </summary>
        private int _fontSize = 14;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CCheckboxViewModel"/> class.
        /// </summary>
        public CCheckboxViewModel()
        {
            // Pushed through the setters. CurrentItem is still null, so nothing is written back
            // and no message is posted.
            FontSize = 14;
            IsBold = false;
            IsItalic = false;
            IsUnderline = false;
            ColorCode = "#FF000000";
            IsEnabled = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CCheckboxViewModel"/> class.
        /// </summary>
        public CCheckboxViewModel(DCSUIItemCheckbox item)
        {
            if (item != null)
            {
                // CurrentItem is assigned last, so the setters below only fill this view model.
                // They do not write the same values back into the item or post layout messages.
                this.ItemName = item.Name;
                this.DisplayName = item.DisplayName;
                // The value inside UIData takes precedence when UIData exists. Otherwise the
                // item's own ItemValue is used.
                string dataVal = item.UIData == null ? item.ItemValue : item.UIData.ItemValue;
                // Case-insensitive: "true", "True" and "TRUE" all give checked, and any other text,
                // or none, gives unchecked.
                this.Status = dataVal?.ToUpper() == "TRUE";
                this.OriginX = item.ItemOriginX;
                this.OriginY = item.ItemOriginY;
                this.ColorCode = item.TextColor;
                this.FontSize = item.FontSize;
                this.IsBold = item.Bold;
                this.IsItalic = item.Italic;
                this.IsUnderline = item.Underline;
                // Always enabled after loading, whatever the item holds.
                this.IsEnabled = true;

                // From here on, edits to origin, font and colour are written into this item.
                this.CurrentItem = item;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the current checkbox model, it holds all the value
        /// </summary>
        public DCSUIItemCheckbox CurrentItem
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the checkbox's Name, string
        /// </summary>
        public string ItemName
        {
            get
            {
                return _itemName;
            }

            set
            {
                _itemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        /// <summary>
        /// Gets or sets the checkbox's Display Name, string
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }

            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Gets or sets the status of whether being checked
        /// </summary>
        public bool Status
        {
            get
            {
                return _status;
            }

            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// Gets or sets the color code of the checkbox
        /// </summary>
        public string ColorCode
        {
            get
            {
                return _colorCode;
            }

            set
            {
                _colorCode = value;
                OnPropertyChanged("ColorCode");
                // Stored and written through as given, with no check of the format. The default
                // "#FF000000" is the ARGB hex form WPF parses, opaque black.
                UpdateColorCode(_colorCode);
            }
        }

        /// <summary>
        /// Gets or sets the font size of the checkbox
        /// </summary>
        public int FontSize
        {
            get
            {
                return _fontSize;
            }

            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
                UpdateFontSize(_fontSize);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether checkbox is bold.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is bold; otherwise, <c>false</c>.
        /// </value>
        public bool IsBold
        {
            get
            {
                return _isBold;
            }

            set
            {
                _isBold = value;
                OnPropertyChanged("IsBold");
                UpdateBold(_isBold);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this checkbox is italic.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is italic; otherwise, <c>false</c>.
        /// </value>
        public bool IsItalic
        {
            get
            {
                return _isItalic;
            }

            set
            {
                _isItalic = value;
                OnPropertyChanged("IsItalic");
                UpdateItalic(_isItalic);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this checkbox is underlined.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is underlined; otherwise, <c>false</c>.
        /// </value>
        public bool IsUnderline
        {
            get
            {
                return _isUnderline;
            }

            set
            {
                _isUnderline = value;
                OnPropertyChanged("IsUnderline");
                UpdateUnderline(_isUnderline);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        #endregion

        #region Private Methods
        protected override void UpdateOriginX(int x)
        {
            // Writes only when the model differs, so re-setting the same coordinate posts no
            // message 207.
            if (this.CurrentItem != null && this.CurrentItem.ItemOriginX != x)
            {
                this.CurrentItem.ItemOriginX = x;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        protected override void UpdateOriginY(int y)
        {
            if (this.CurrentItem != null && this.CurrentItem.ItemOriginY != y)
            {
                this.CurrentItem.ItemOriginY = y;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        /// <summary>
        /// Bold, italic, underline and colour are written into the model without posting a message.
        /// Only origin and font size post 207.
        /// </summary>
        private void UpdateBold(bool data)
        {
            if (this.CurrentItem != null)
            {
                this.CurrentItem.Bold = data;
            }
        }

        private void UpdateItalic(bool data)
        {
            if (this.CurrentItem != null)
            {
                this.CurrentItem.Italic = data;
            }
        }

        private void UpdateUnderline(bool data)
        {
            if (this.CurrentItem != null)
            {
                this.CurrentItem.Underline = data;
            }
        }

        private void UpdateFontSize(int data)
        {
            // Same rule as the origin: only a real change of size reaches the model and posts 207.
            if (this.CurrentItem != null && this.CurrentItem.FontSize != data)
            {
                this.CurrentItem.FontSize = data;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private void UpdateColorCode(string data)
        {
            if (this.CurrentItem != null)
            {
                this.CurrentItem.TextColor = data;
            }
        }

        #region IDrageable
        Type IDragable.DataType
        {
            // Every draggable view model here reports CViewModelBase as its data type.
            get { return typeof(CViewModelBase); }
        }

        void IDragable.Remove(object data)
        {
            
        }
        #endregion
        
        #endregion
    }
}
