/*
 * Wraps one DCSUIItemTextBox as a bindable text-box item for the layout designer. Each property
 * setter stores its value, raises a change notification, then pushes the value into CurrentItem
 * through a matching private updater. While CurrentItem is null, setters only notify, so both
 * constructors can fill the view model without touching an item. The position, size and font size
 * updaters write only when the value differs, and then post LAYOUTDESIGNDATACHANGE on the
 * mediator; bold, italic, underline and colour write without a message. Orientation is held as two
 * flags, IsVertical and HasTag, which together map onto the item's TextDirection.
 */
using System;
using System.Collections.Generic;
using WelvaTo.Behavior;
using DCSUIComponent;
using WAIASDCSUIManager;

namespace WelvaTo.ViewModels
{
    public class CTextAndBoxViewModel : CItemViewModel, IDragable
    {
        /// <summary>
        /// Default text colour, opaque black in #AARRGGBB form; the parameterless constructor sets
        /// the same value again through the property.
        /// </summary>
        private string _colorCode = "#FF000000";
        int _fontSize = 14;
        /// <summary>
        /// Only this flag feeds the Orientation text; when it is false, HasTag decides between
        /// horizontal and none.
        /// </summary>
        private bool _isVertical = false;
		private string _displayName;
		private string _itemName;
		private string _itemValue;
		private int _width;
		private int _height;
		private bool _isBold;
		private bool _isItalic;
		private bool _isUnderline;
		private bool _isEditable;
		private bool _isEnabled;
		private bool _hasTag;

        /// <summary>
        /// Builds a detached item with default formatting; with no CurrentItem the setters only
        /// raise notifications. Width, Height and DisplayName keep their field defaults (0, 0,
        /// null), and the text starts enabled, tagged and horizontal.
        /// </summary>
        public CTextAndBoxViewModel()
        {
            FontSize = 14;
            IsBold = false;
            IsItalic = false;
            IsUnderline = false;
            ColorCode = "#FF000000";
            IsEnabled = true;
            HasTag = true;
            IsVertical = false;
        }

        /// <summary>
        /// Copies the item's values into the view model; a null item leaves every field at its type
        /// default, including a null CurrentItem.
        /// </summary>
        public CTextAndBoxViewModel(DCSUIItemTextBox item)
        {
            if (item != null)
            {
                ItemName = item.Name;
                // When UIData is present, its value takes precedence over the item's own
                // ItemValue.
                ItemValue = (item.UIData == null) ? item.ItemValue : item.UIData.ItemValue;

                OriginX = item.ItemOriginX;
                OriginY = item.ItemOriginY;

                Width = item.Width;
                Height = item.Height;

                ColorCode = item.TextColor;
                FontSize = item.FontSize;
                IsBold = item.Bold;
                IsItalic = item.Italic;
                IsUnderline = item.Underline;

                IsEditable = item.IsEditable;
                // Editing and enabling are tied together: a read-only item yields a disabled view
                // model.
                IsEnabled = IsEditable;

                // Assigned only after the values above are copied, so those setters find
                // CurrentItem null and neither write back nor post LAYOUTDESIGNDATACHANGE; moving
                // this line earlier would make loading look like a design change.
                CurrentItem = item;

                DisplayName = item.DisplayName;
                // HasTag must be set before IsVertical, because the IsVertical setter now writes
                // TextDirection back through UpdateOrientation, using HasTag. For a horizontal
                // item, HasTag becomes true, IsVertical false, and horizontal is written back. In
                // the reverse order HasTag would still be false, and the item would be rewritten
                // as none.
                HasTag = (item.TextDirection != DCSUIComponent.Orientation.none);
                IsVertical = (item.TextDirection == DCSUIComponent.Orientation.vertical);
            }
        }

        public DCSUIItemTextBox CurrentItem { get; set; }

        /// <summary>
        /// Derived only from _isVertical, so a box with no tag still reads "Horizontal".
        /// </summary>
        public string Orientation
        {
            get
            {
                if (_isVertical == false)
                {
                    return "Horizontal";
                }

                return "Vertical";
            }
        }

        /// <summary>
        /// Also raises Orientation so its text refreshes, then syncs TextDirection on CurrentItem.
        /// </summary>
        public bool IsVertical
        {
            get { return _isVertical; }
            set 
            { 
                _isVertical = value;
                OnPropertyChanged("IsVertical");
                OnPropertyChanged("Orientation");

                UpdateOrientation(_isVertical);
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

        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        public string ItemValue
        {
            get { return _itemValue; }
            set
            {
                _itemValue = value;
                OnPropertyChanged("ItemValue");
            }
        }

        /// <summary>
        /// Width and Height forward to UpdateWidth and UpdateHeight, so assigning the value the
        /// item already has writes nothing and posts nothing.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
                UpdateWidth(_width);
            }
        }

        public int Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged("Height");
                UpdateHeight(_height);
            }
        }

        #region TextblockPropertys

        public string ColorCode
        {
            get { return _colorCode; }
            set
            {
                _colorCode = value;
                OnPropertyChanged("ColorCode");

                UpdateColorCode(_colorCode);
            }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");

                UpdateFontSize(_fontSize);
            }
        }

        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                _isBold = value;
                OnPropertyChanged("IsBold");

                UpdateBold(_isBold);
            }
        }

        public bool IsItalic
        {
            get { return _isItalic; }
            set
            {
                _isItalic = value;
                OnPropertyChanged("IsItalic");

                UpdateItalic(_isItalic);
            }
        }

        public bool IsUnderline
        {
            get { return _isUnderline; }
            set
            {
                _isUnderline = value;
                OnPropertyChanged("IsUnderline");

                UpdateUnderline(_isUnderline);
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

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Changing HasTag alone doesn't touch CurrentItem.TextDirection; the new value reaches the
        /// item the next time IsVertical is set.
        /// </summary>
        public bool HasTag
        {
            get { return _hasTag; }
            set
            {
                _hasTag = value;
                OnPropertyChanged("HasTag");
            }
        }

        /// <summary>
        /// Uses the same mapping UpdateOrientation applies: vertical wins over HasTag; otherwise no
        /// tag gives none and a tag gives horizontal. Example: HasTag false with IsVertical true
        /// returns vertical.
        /// </summary>
        public DCSUIComponent.Orientation GetTextboxAlignment()
        {
            if (IsVertical)
            {
                return DCSUIComponent.Orientation.vertical;
            }
            else if (!HasTag)
            {
                return DCSUIComponent.Orientation.none;
            }
            else 
            {
                return DCSUIComponent.Orientation.horizontal;
            }
        }

        #endregion

        #region Updaters

        /// <summary>
        /// Sets the x coordinate of the CurrentItem to the specified value.
        /// </summary>
        /// <param name="x">The new x coordinate value.</param>
        protected override void UpdateOriginX(int x)
        {
            // The equality check stops a repeated assignment of the same coordinate from posting
            // LAYOUTDESIGNDATACHANGE.
            if (CurrentItem != null && CurrentItem.ItemOriginX != x)
            {
                CurrentItem.ItemOriginX = x;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE);
            }
        }

        protected override void UpdateOriginY(int y)
        {
            if (CurrentItem != null && CurrentItem.ItemOriginY != y)
            {
                CurrentItem.ItemOriginY = y;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE);
            }
        }

        /// <summary>
        /// Sets the specified width value to the CurrentItem property.
        /// </summary>
        /// <param name="width">The new width value.</param>
        private void UpdateWidth(int width)
        {
            if (CurrentItem != null && CurrentItem.Width != width)
            {
                CurrentItem.Width = width;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE);
            }
        }

        /// <summary>
        /// Sets the specified height value to the CurrentItem property.
        /// </summary>
        /// <param name="height">The new height value.</param>
        private void UpdateHeight(int height)
        {
            if (CurrentItem != null && CurrentItem.Height != height)
            {
                CurrentItem.Height = height;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE);
            }
        }

        /// <summary>
        /// Update Bold property of current item.
        /// </summary>
        /// <param name="data"> Bold value. </param>
        private void UpdateBold(bool data)
        {
            // Formatting flags are written without a compare and without any mediator message,
            // unlike size and position.
            if (CurrentItem != null)
            {
                CurrentItem.Bold = data;
            }
        }

        /// <summary>
        /// Update italic property of current item.
        /// </summary>
        /// <param name="data"> Italic value. </param>
        private void UpdateItalic(bool data)
        {
            if (CurrentItem != null)
            {
                CurrentItem.Italic = data;
            }
        }

        /// <summary>
        /// Update Underline property of current item.
        /// </summary>
        /// <param name="data"> Underline value. </param>
        private void UpdateUnderline(bool data)
        {
            if (CurrentItem != null)
            {
                CurrentItem.Underline = data;
            }
        }

        /// <summary>
        /// Update font size of current item.
        /// </summary>
        /// <param name="data"> font size. </param>
        private void UpdateFontSize(int data)
        {
            // Unlike the other text formatting, font size posts LAYOUTDESIGNDATACHANGE, and only
            // when it actually changes; setting 14 over 14 does nothing.
            if (CurrentItem != null && CurrentItem.FontSize != data)
            {
                CurrentItem.FontSize = data;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE);
            }
        }

        /// <summary>
        /// Update foreground color of current item.
        /// </summary>
        /// <param name="data"> Color value string value. </param>
        private void UpdateColorCode(string data)
        {
            // The colour string goes to the item as given, with no format check and no mediator
            // message.
            if (CurrentItem != null)
            {
                CurrentItem.TextColor = data;
            }
        }

        /// <summary>
        /// Does nothing while detached; otherwise writes vertical, none or horizontal, exactly as
        /// GetTextboxAlignment would return.
        /// </summary>
        private void UpdateOrientation(bool isVertical)
        {
            if (CurrentItem == null)
            {
                return;
            }

            if (isVertical)
            {
                CurrentItem.TextDirection = DCSUIComponent.Orientation.vertical;
            }
            else if (!HasTag)
            {
                CurrentItem.TextDirection = DCSUIComponent.Orientation.none;
            }
            else 
            {
                CurrentItem.TextDirection = DCSUIComponent.Orientation.horizontal;
            }
        }

        #endregion

        #region IDragable Members

        /// <summary>
        /// The drag data type is reported as CViewModelBase rather than this class.
        /// </summary>
        Type IDragable.DataType
        {
            get { return typeof(CViewModelBase); }
        }

        /// <summary>
        /// Removing after a drag leaves this item and its CurrentItem unchanged.
        /// </summary>
        void IDragable.Remove(object data)
        {
            // nothing to do
        }

        #endregion
    }
}
