namespace WelvaTo.ViewModels
{
    using System;
    using DCSUIComponent;
    using WelvaTo.Behavior;

    /// <summary>
    /// The connection view model.
    /// </summary>
    public class CConnectionViewModel : CItemViewModel, IDragable
    {
        #region Fields

        /// <summary>
        /// Variable that holds component Name
        /// </summary>
        private string _componentName;

        /// <summary>
        /// Variable that holds the current state of the connection
        /// </summary>
        private string _componentState;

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
        /// Color Code string
        /// </summary>
        private string _colorCode = "#FF000000";

        /// <summary>
        /// Size of the font
        /// </summary>
        private int _fontSize = 14;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CConnectionViewModel"/> class.
        /// </summary>
        public CConnectionViewModel()
        {
            // CurrentConnection is null here, so these values stay in the view model only.
            FontSize = 14;
            IsBold = false;
            IsItalic = false;
            IsUnderline = false;
            ColorCode = "#FF000000";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CConnectionViewModel"/> class.
        /// </summary>
        public CConnectionViewModel(DCSUIConnection item)
        {
            if (item != null)
            {
                // Unlike the other item view models, the model is attached first, so every setter
                // below runs its write-through. Origin and font size are read from the item,
                // compare equal and post nothing. Colour and style are written back with the same
                // value.
                CurrentConnection = item;
                ComponentName = item.ComponentName;
                ComponentState = item.ConnectionState;
                OriginX = item.OriginX;
                OriginY = item.OriginY;
                ColorCode = item.TextColor;
                // A size of 0 is replaced by 14 in the model itself, so loading changes the item.
                // Because the model already holds 14 when FontSize is set, no message 207 is
                // posted for it.
                if (item.FontSize == 0)
                {
                    item.FontSize = 14;
                }

                FontSize = item.FontSize;
                IsBold = item.Bold;
                IsItalic = item.Italic;
                IsUnderline = item.Underline;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the current connection model, it has all the data
        /// </summary>
        public DCSUIConnection CurrentConnection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is initialized; otherwise, <c>false</c>.
        /// </value>
        public bool IsInitialized { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is error; otherwise, <c>false</c>.
        /// </value>
        public bool IsError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is disconnected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disconnected; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisconnected { get; set; }

        /// <summary>
        /// Gets or sets the name of the component.
        /// </summary>
        /// <value>
        /// The name of the component.
        /// </value>
        public string ComponentName
        {
            get
            {
                return _componentName;
            }

            set
            {
                _componentName = value;
                OnPropertyChanged("ComponentName");
            }
        }

        /// <summary>
        /// Gets or sets the state of the component.
        /// </summary>
        /// <value>
        /// The state of the component.
        /// </value>
        public string ComponentState
        {
            get
            {
                return _componentState;
            }

            set
            {
                _componentState = value;
                // The four state flags are updated and announced before ComponentState's own
                // notification.
                SetStatus(_componentState);
                OnPropertyChanged("ComponentState");
            }
        }

        /// <summary>
        /// Gets or sets the color of the code.
        /// </summary>
        /// <value>
        /// The color of the code.
        /// </value>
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
                // Colour, like bold, italic and underline, reaches the model without posting a
                // message.
                UpdateColorCode(_colorCode);
            }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>
        /// The size of the font.
        /// </value>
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
                // Only this and the origin setters can post 207 from this view model.
                UpdateFontSize(_fontSize);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is bold.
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
        /// Gets or sets a value indicating whether this instance is italic.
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
        /// Gets or sets a value indicating whether this instance is underline.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is underline; otherwise, <c>false</c>.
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

        /// <summary>
        /// Sets the status.
        /// </summary>
        /// <param name="state">
        /// The state.
        /// </param>
        private void SetStatus(string state)
        {
            // Case-insensitive match, whatever the culture. Any text other than connected,
            // initialized or error, including an empty string or none, counts as disconnected.
            // After every call exactly one of the four flags is true.
            switch (state?.ToUpperInvariant())
            {
                case "CONNECTED":
                    {
                        IsConnected = true;
                        IsInitialized = false;
                        IsError = false;
                        IsDisconnected = false;
                    }

                    break;
                case "INITIALIZED":
                    {
                        IsConnected = false;
                        IsInitialized = true;
                        IsError = false;
                        IsDisconnected = false;
                    }

                    break;
                case "ERROR":
                    {
                        IsConnected = false;
                        IsInitialized = false;
                        IsError = true;
                        IsDisconnected = false;
                    }

                    break;

                default:
                    {
                        IsConnected = false;
                        IsInitialized = false;
                        IsError = false;
                        IsDisconnected = true;
                    }

                    break;
            }

            // The flags are plain auto-properties that raise nothing on their own, so all four are
            // announced here after the switch. Setting them directly from outside bypasses this.
            OnPropertyChanged("IsConnected");
            OnPropertyChanged("IsInitialized");
            OnPropertyChanged("IsError");
            OnPropertyChanged("IsDisconnected");
        }

        protected override void UpdateOriginX(int x)
        {
            // Writes and posts 207 only when the model's value differs, so an unchanged drag end
            // posts nothing.
            if (this.CurrentConnection != null && this.CurrentConnection.OriginX != x)
            {
                this.CurrentConnection.OriginX = x;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        protected override void UpdateOriginY(int y)
        {
            if (this.CurrentConnection != null && this.CurrentConnection.OriginY != y)
            {
                this.CurrentConnection.OriginY = y;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private void UpdateBold(bool data)
        {
            // Style and colour updates change the model silently; no layout message follows.
            if (this.CurrentConnection != null)
            {
                this.CurrentConnection.Bold = data;
            }
        }

        private void UpdateItalic(bool data)
        {
            if (this.CurrentConnection != null)
            {
                this.CurrentConnection.Italic = data;
            }
        }

        private void UpdateUnderline(bool data)
        {
            if (this.CurrentConnection != null)
            {
                this.CurrentConnection.Underline = data;
            }
        }

        private void UpdateFontSize(int data)
        {
            // Skipped when the model already holds the size, as happens right after loading.
            if (this.CurrentConnection != null && this.CurrentConnection.FontSize != data)
            {
                this.CurrentConnection.FontSize = data;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        private void UpdateColorCode(string data)
        {
            if (this.CurrentConnection != null)
            {
                this.CurrentConnection.TextColor = data;
            }
        }

        #region IDrageable
        Type IDragable.DataType
        {
            // Same data type as the other draggable view models, so they all meet the same drop
            // target.
            get { return typeof(CViewModelBase); }
        }

        void IDragable.Remove(object data)
        {

        }

        #endregion
        #endregion
    }
}
