/*
 * View models for frames and LEDs on the layout canvas, each wrapping a DCSUIComponent data item.
 * Setters store the value, raise PropertyChanged and copy the value into the wrapped item. Size,
 * font size and origin changes also post LAYOUTDESIGNDATACHANGE, and only when the item's value
 * differs. Color and style changes are copied without a message. Both types implement IDragable
 * with DataType CViewModelBase, the type the canvas accepts, and their Remove does nothing, so
 * after a move the element stays in the canvas lists that DropTo repositions.
 */
namespace WelvaTo.ViewModels
{
    using System;
    using DCSUIComponent;
    using WelvaTo.Behavior;

    /// <summary>
    /// A frame on the layout canvas.
    /// </summary>
    public class CFrameViewModel : CItemViewModel, IDragable
    {
        private int _width;
        private int _height;
        /// <summary>
        /// Used only until the constructor copies the frame's color.
        /// </summary>
        private string _colorCode = "#FF000000";

        /// <summary>
        /// CurrentFrame is attached last, so copying the values in writes nothing back.
        /// </summary>
        public CFrameViewModel(DCSUIFrame item)
        {
            this.OriginX = item.OriginX;
            this.OriginY = item.OriginY;
            this.Width = item.Width;
            this.Height = item.Height;
            this.ColorCode = item.Color;
            this.CurrentFrame = item;
        }

        public DCSUIFrame CurrentFrame { get; set; }

        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
                // Posting only on a real change means that writing the same width again, as a
                // two-way binding may, sends no message.
                if (this.CurrentFrame != null && this.CurrentFrame.Width != value)
                {
                    this.CurrentFrame.Width = value;
                    // The message carries no content, so listeners learn only that the layout data
                    // changed.
                    PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
                }
            }
        }

        public int Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged("Height");
                if (this.CurrentFrame != null && this.CurrentFrame.Height != value)
                {
                    this.CurrentFrame.Height = value;
                    PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
                }
            }
        }

        public string ColorCode
        {
            get { return _colorCode; }
            set
            {
                _colorCode = value;
                OnPropertyChanged("ColorCode");
                // The color is copied even when it is equal and is never posted, unlike the size.
                if (this.CurrentFrame != null)
                {
                    this.CurrentFrame.Color = value;
                }
            }
        }

        /// <summary>
        /// The origin hook overridden from CItemViewModel writes x into the frame and posts a
        /// change only when it differs.
        /// </summary>
        protected override void UpdateOriginX(int x)
        {
            if (this.CurrentFrame != null && this.CurrentFrame.OriginX != x)
            {
                this.CurrentFrame.OriginX = x;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        protected override void UpdateOriginY(int y)
        {
            if (this.CurrentFrame != null && this.CurrentFrame.OriginY != y)
            {
                this.CurrentFrame.OriginY = y;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        /// <summary>
        /// As an explicit implementation, DataType is reached only through an IDragable reference,
        /// as DragSource uses it. It names the drag format, the same type CanvasViewModel accepts,
        /// so a frame can be dragged onto the canvas.
        /// </summary>
        Type IDragable.DataType
        {
            get { return typeof(CViewModelBase); }
        }

        /// <summary>
        /// Empty because DragSource calls this after a completed move, and the frame must stay in
        /// the canvas and tab lists where DropTo has just moved it.
        /// </summary>
        void IDragable.Remove(object data)
        {
        }
    }

    /// <summary>
    /// An LED on the layout canvas.
    /// </summary>
    public class CLedViewModel : CItemViewModel, IDragable
    {
        private string _displayName;
        private string _colorCode = "#FF000000";
        private string _onColorCode = "#FF008000";
        private string _offColorCode = "#FF808080";
        private int _fontSize = 14;
        private bool _isBold;
        private bool _isItalic;
        private bool _isUnderline;

        /// <summary>
        /// CurrentItem is attached last, so copying the values in writes nothing back.
        /// </summary>
        public CLedViewModel(DCSUILed item)
        {
            // DisplayName's setter only notifies, so this first copy touches nothing outside the
            // view model.
            this.DisplayName = item.DisplayName;
            this.OriginX = item.OriginX;
            this.OriginY = item.OriginY;
            this.ColorCode = item.TextColor;
            this.OnColorCode = item.OnColor;
            this.OffColorCode = item.OffColor;
            this.FontSize = item.FontSize;
            this.IsBold = item.Bold;
            this.IsItalic = item.Italic;
            this.IsUnderline = item.Underline;
            this.CurrentItem = item;
        }

        public DCSUILed CurrentItem { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public string ColorCode
        {
            get { return _colorCode; }
            set
            {
                _colorCode = value;
                OnPropertyChanged("ColorCode");
                // The text color, the on and off colors and the three text styles are copied into
                // the item without posting a change message.
                if (this.CurrentItem != null)
                {
                    this.CurrentItem.TextColor = value;
                }
            }
        }

        public string OnColorCode
        {
            get { return _onColorCode; }
            set
            {
                _onColorCode = value;
                OnPropertyChanged("OnColorCode");
                if (this.CurrentItem != null)
                {
                    this.CurrentItem.OnColor = value;
                }
            }
        }

        public string OffColorCode
        {
            get { return _offColorCode; }
            set
            {
                _offColorCode = value;
                OnPropertyChanged("OffColorCode");
                if (this.CurrentItem != null)
                {
                    this.CurrentItem.OffColor = value;
                }
            }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
                // Of the LED's text properties only the font size posts a change, and only when it
                // differs from the item's value.
                if (this.CurrentItem != null && this.CurrentItem.FontSize != value)
                {
                    this.CurrentItem.FontSize = value;
                    PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
                }
            }
        }

        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                _isBold = value;
                OnPropertyChanged("IsBold");
                if (this.CurrentItem != null)
                {
                    this.CurrentItem.Bold = value;
                }
            }
        }

        public bool IsItalic
        {
            get { return _isItalic; }
            set
            {
                _isItalic = value;
                OnPropertyChanged("IsItalic");
                if (this.CurrentItem != null)
                {
                    this.CurrentItem.Italic = value;
                }
            }
        }

        public bool IsUnderline
        {
            get { return _isUnderline; }
            set
            {
                _isUnderline = value;
                OnPropertyChanged("IsUnderline");
                if (this.CurrentItem != null)
                {
                    this.CurrentItem.Underline = value;
                }
            }
        }

        /// <summary>
        /// The same origin hook as the frame's, applied to the LED item: it writes only when the
        /// value differs, then posts.
        /// </summary>
        protected override void UpdateOriginX(int x)
        {
            if (this.CurrentItem != null && this.CurrentItem.OriginX != x)
            {
                this.CurrentItem.OriginX = x;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        protected override void UpdateOriginY(int y)
        {
            if (this.CurrentItem != null && this.CurrentItem.OriginY != y)
            {
                this.CurrentItem.OriginY = y;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
            }
        }

        /// <summary>
        /// The same drag format as the frame, so LEDs can also be moved on the canvas.
        /// </summary>
        Type IDragable.DataType
        {
            get { return typeof(CViewModelBase); }
        }

        /// <summary>
        /// Empty for the same reason as the frame's: a moved LED must stay in the canvas lists.
        /// </summary>
        void IDragable.Remove(object data)
        {
        }
    }
}
