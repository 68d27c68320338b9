/*
 * Wraps a DCSUIItemTextBox as a plain text block for the layout designer, exposing its name,
 * position, colour and font flags. Each formatting setter raises a notification and then copies
 * the value into CurrentItem. While CurrentItem is null, setters only notify, so the constructors
 * fill values without writing back. Position and font size changes post LAYOUTDESIGNDATACHANGE
 * when the item's value actually differs; colour and the bold, italic and underline flags are
 * written without a message.
 */
using System;
using System.Collections.Generic;
using WelvaTo.Behavior;
using DCSUIComponent;
using WAIASDCSUIManager;

namespace WelvaTo.ViewModels
{
    public class CTextblockViewModel : CItemViewModel, IDragable
    {
        private string _displayName;
        private string _colorCode = "#FF000000";
        int _fontSize = 14;
        bool _isBold;
        bool _isItalic;
        bool _isUnderline;

        /// <summary>
        /// Reassigns the field defaults through the setters so bindings get notifications; no item
        /// is attached, so nothing is written back.
        /// </summary>
        public CTextblockViewModel()
        {
            FontSize = 14;
            IsBold = false;
            IsItalic = false;
            IsUnderline = false;
            ColorCode = "#FF000000";
        }

        /// <summary>
        /// A null item leaves all values at their defaults and CurrentItem null.
        /// </summary>
        public CTextblockViewModel(DCSUIItemTextBox item)
        {
            if (item != null)
            {
                // The item's Name lands in UniqueName, which raises no change notification because
                // it is an auto-property.
                this.UniqueName = item.Name;
                this.DisplayName = item.DisplayName;
                this.OriginX = item.ItemOriginX;
                this.OriginY = item.ItemOriginY;
                this.ColorCode = item.TextColor;
                this.FontSize = item.FontSize;
                this.IsBold = item.Bold;
                this.IsItalic = item.Italic;
                this.IsUnderline = item.Underline;
                // Set last, so the setters above find no item yet and neither write to it nor post
                // LAYOUTDESIGNDATACHANGE during loading.
                this.CurrentItem = item;
            }
        }

        public DCSUIItemTextBox CurrentItem { get; set; }

        /// <summary>
        /// Not pushed back to CurrentItem; changing it here leaves the item's Name as it was.
        /// </summary>
        public string UniqueName
        {
            get ;
            set ;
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

        #endregion

        #region Updaters

        /// <summary>
        /// Updates the X axis offset.
        /// </summary>
        /// <param name="x">The new value.</param>
        protected override void UpdateOriginX(int x)
        {
            // Skips both the write and the layout message when the coordinate is unchanged, so
            // reapplying the same position posts nothing.
            if (CurrentItem != null && CurrentItem.ItemOriginX != x)
            {
                CurrentItem.ItemOriginX = x;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE);
            }
        }

        /// <summary>
        /// Updates the Y axis offset.
        /// </summary>
        /// <param name="y">The new value.</param>
        protected override void UpdateOriginY(int y)
        {
            if (CurrentItem != null && CurrentItem.ItemOriginY != y)
            {
                CurrentItem.ItemOriginY = y;
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE);
            }
        }

        /// <summary>
        /// Update Bold property of current item.
        /// </summary>
        /// <param name="data"> Bold value. </param>
        private void UpdateBold(bool data)
        {
            // Writes the flag unconditionally and posts no mediator message.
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
            // Only a real change of size writes the item and posts LAYOUTDESIGNDATACHANGE; for
            // example, 14 over 14 does nothing.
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
            // The colour string is passed through unchecked and without a mediator message.
            if (CurrentItem != null)
            {
                CurrentItem.TextColor = data;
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
        /// Nothing happens to the item when a drag removes it.
        /// </summary>
        void IDragable.Remove(object data)
        {
            // nothing to do
        }

        #endregion
    }
}
