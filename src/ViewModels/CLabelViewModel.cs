namespace WelvaTo.ViewModels
{
    using System;
    using System.Collections.Generic;
    using DCSUIComponent;
    using WelvaTo.Behavior;

    /// <summary>
    /// The label view model.
    /// </summary>
    public class CLabelViewModel : CItemViewModel, IDragable
    {
        #region Fields

        /// <summary>
        /// Holds value for display name
        /// </summary>
        private string _displayName;

        /// <summary>
        /// Holds value for width
        /// </summary>
        private int _width;

        /// <summary>
        /// Holds value for height
        /// </summary>
        private int _height;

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
        /// ColorCode String
        /// </summary>
        private string _colorCode = "#FF000000";

        /// <summary>
        /// Size of the font
        /// </summary>
        private int _fontSize = 14;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CLabelViewModel"/> class.
        /// </summary>
        public CLabelViewModel() 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CLabelViewModel"/> class.
        /// </summary>
        /// <param name="item">
        /// The DCSUI label item
        /// </param>
        public CLabelViewModel(DCSUILabel item)
        {
            if (item != null)
            {
                // Empty or null text is replaced in the model itself by "Group1" before copying,
                // so the item's text changes on load.
                if (string.IsNullOrEmpty(item.Text))
                {
                    item.Text = "Group1";
                }

                // These setters run before CurrentLabel is assigned, so none of them writes back
                // or posts 207.
                this.DisplayName = item.Text;
                this.OriginX = item.OriginX;
                this.OriginY = item.OriginY;
                this.ColorCode = item.TextColor;
                this.FontSize = item.FontSize;
                this.IsBold = item.Bold;
                this.IsItalic = item.Italic;
                this.IsUnderline = item.Underline;

                // From here on, text, origin, font and style edits are written into this label
                // model.
                this.CurrentLabel = item;
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the current label, it has all the data
        /// </summary>
        public DCSUILabel CurrentLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the display name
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
                // A changed text is written to the model and posts 207.
                UpdateDisplayName(_displayName);
            }
        }

        /// <summary>
        /// Gets or sets the width of the label
        /// </summary>
        public int Width
        {
            get
            {
                return _width;
            }

            // Width and height live only in this view model. They are neither loaded from nor
            // written to the label model.
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Gets or sets the height of the label
        /// </summary>
        public int Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value;
                OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Gets or sets the color code of the label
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
                // Colour is stored as given and written through without a layout message.
                UpdateColorCode(_colorCode);
            }
        }

        /// <summary>
        /// Gets or sets the size of the font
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
                // Font size posts 207, like the text, only when it changes.
                UpdateFontSize(_fontSize);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this label is bold.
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
        /// Gets or sets a value indicating whether this label is italic.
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
        /// Gets or sets a value indicating whether this label is underlined.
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

        #endregion
        #region Private Methods
        private void UpdateDisplayName(string data)
        {
            if (this.CurrentLabel != null && this.CurrentLabel.Text != data)
            {
                // Assigns whatever is given, including empty text. The "Group1" substitution
                // happens only in the constructor.
                this.CurrentLabel.Text = data;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        protected override void UpdateOriginX(int x)
        {
            // Compares with the model first, so setting an unchanged coordinate posts nothing.
            if (this.CurrentLabel != null && this.CurrentLabel.OriginX != x)
            {
                this.CurrentLabel.OriginX = x;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        protected override void UpdateOriginY(int y)
        {
            if (this.CurrentLabel != null && this.CurrentLabel.OriginY != y)
            {
                this.CurrentLabel.OriginY = y;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private void UpdateBold(bool data)
        {
            // Bold, italic and underline reach the model silently; only text, origin and font size
            // post 207.
            if (this.CurrentLabel != null)
            {
                this.CurrentLabel.Bold = data;
            }
        }

        private void UpdateItalic(bool data)
        {
            if (this.CurrentLabel != null)
            {
                this.CurrentLabel.Italic = data;
            }
        }

        private void UpdateUnderline(bool data)
        {
            if (this.CurrentLabel != null)
            {
                this.CurrentLabel.Underline = data;
            }
        }

        private void UpdateFontSize(int data)
        {
            // Skipped while CurrentLabel is null, so sizes set during construction stay local.
            if (this.CurrentLabel != null && this.CurrentLabel.FontSize != data)
            {
                this.CurrentLabel.FontSize = data;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private void UpdateColorCode(string data)
        {
            if (this.CurrentLabel != null)
            {
                this.CurrentLabel.TextColor = data;
            }
        }

        #region IDrageable
        Type IDragable.DataType
        {
            // Same drag data type as the other view models, so one drop target accepts all of
            // them.
            get { return typeof(CViewModelBase); }
        }

        void IDragable.Remove(object data)
        {

        }
        #endregion
        #endregion
    }
}
