/*
 * Keeps the elements shown for the selected layout tab in step with the tab's data and carries out
 * edits on the canvas. Setting CurrentTab rebuilds Items from the tab's Items through CreateItem.
 * DropTo either moves an existing element or builds a new data item and adds it to both lists.
 * Mediator messages delete, align, change the background or store a snapshot of the layout. Every
 * edit of the data posts LAYOUTDESIGNDATACHANGE, and every change of selection posts
 * DCS_SELECTION_FIRED with the new element.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ASWpfAppNavigator;
using AS_DynamicCellSUpervisorData;
using DCS_Common;
using DCS_Common.UIManager;
using DCSUIComponent;
using Microsoft.Win32;
using WelvaTo.Behavior;
using WelvaTo.Dialogs;
using WelvaTo.Utilities;

namespace WelvaTo.ViewModels
{
    /// <summary>
    /// The canvas of the selected layout tab: one element view model per element of the tab, in
    /// the order of the tab's Items, so both lists share their indexes.
    /// </summary>
    public class CanvasViewModel : ViewModelBase, IDropable
    {
        private DCSUITab _currentTab;
        private CItemViewModel _selectedItem;

        public CanvasViewModel()
            : base(DCSMediator.Instance)
        {
            Items = new ObservableCollection<CItemViewModel>();
            // Registers for exactly the six messages that OnMediatorMessageReceived handles.
            MediatorRegister((int)DCSMessageIdEnum.DCS_DELETE_CONTROLF);
            MediatorRegister((int)DCSMessageIdEnum.DCS_ALIGN_TOP);
            MediatorRegister((int)DCSMessageIdEnum.DCS_ALIGN_LEFT);
            MediatorRegister((int)DCSMessageIdEnum.DCS_BACKGROUND);
            MediatorRegister((int)DCSMessageIdEnum.DCS_REMOVE_BACKGROUND);
            MediatorRegister((int)DCSMessageID.LayoutChanged);
        }

        public static CanvasViewModel Instance()
        {
            // Returns whatever CanvasContainerViewModel.Canvas holds, including null if it is not
            // set yet.
            return CanvasContainerViewModel.Canvas;
        }

        public ObservableCollection<CItemViewModel> Items { get; private set; }

        public DCSUITab CurrentTab
        {
            get { return _currentTab; }
            set
            {
                _currentTab = value;
                // Items is rebuilt rather than patched: one element per data item in the same
                // order, which the delete handler relies on to remove from both lists at one
                // index.
                Items.Clear();
                if (_currentTab != null)
                {
                    foreach (DCSUIItem item in _currentTab.Items)
                    {
                        Items.Add(CreateItem(item));
                    }
                }
                OnPropertyChanged("CurrentTab");
                // The selection is reset after the new items are built, so the panels receive a
                // null selection for the new tab.
                SelectedItem = null;
                BackgroundChanged();
            }
        }

        /// <summary>
        /// The element the properties and operation panels show; each change is posted to them.
        /// </summary>
        public CItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
                // Posted even when the same element is set again.
                PostMediatorMessage((int)DCSMessageIdEnum.DCS_SELECTION_FIRED, value);
            }
        }

        public bool HasBackgroundImage
        {
            get { return CurrentTab != null && CurrentTab.BackgroundImage != null; }
        }

        public BitmapImage BackgroundImage
        {
            // A new bitmap is built from the stored string on every read.
            get { return HasBackgroundImage ? CurrentTab.BackgroundImage.StringToBitmapImage() : null; }
        }

        public bool HasMultipleSelection()
        {
            // True only from two selected elements on; one or none gives false.
            return Items.Count(i => i.IsSelected) > 1;
        }

        /// <summary>
        /// Selects the element (null: none); with add, the elements selected before stay selected.
        /// </summary>
        public void Select(CItemViewModel item, bool add)
        {
            // Without add every element is deselected first, so Select(null, false) clears the
            // whole selection.
            if (!add)
            {
                foreach (CItemViewModel other in Items)
                {
                    other.IsSelected = false;
                }
            }
            if (item != null)
            {
                item.IsSelected = true;
            }
            // SelectedItem follows the element picked last, even while others stay selected.
            SelectedItem = item;
        }

        #region IDropable

        public Type DataType
        {
            // Its full name is the drag format. Canvas elements and the element tree entries the
            // canvas takes drag under this type.
            get { return typeof(CViewModelBase); }
        }

        /// <summary>
        /// Drops by index do nothing here; the canvas places elements by position through DropTo.
        /// </summary>
        public void Drop(object data, int index)
        {
        }

        public void DropTo(object data, Point position)
        {
            // Fractions are cut toward zero: a drop at (10.7, 20.2) gives (10, 20).
            DropTo(data, (int)position.X, (int)position.Y);
        }

        /// <summary>
        /// An element of the canvas moves there; a Label, Image or Frame entry of the element tree
        /// is added after its dialog; any other entry becomes the element of its kind.
        /// </summary>
        public void DropTo(object data, int x, int y)
        {
            // With no tab selected the drop is ignored entirely, moves included.
            if (CurrentTab == null)
            {
                return;
            }
            CItemViewModel element = data as CItemViewModel;
            // An element already on the canvas only moves; in the element classes the origin hooks
            // update the data and post the change.
            if (element != null)
            {
                element.OriginX = x;
                element.OriginY = y;
            }
            else if (data is LabelViewModel)
            {
                AddLabel(x, y);
            }
            else if (data is ImageViewModel)
            {
                AddImage(x, y);
            }
            else if (data is FrameViewModel)
            {
                AddFrame(x, y);
            }
            else
            {
                // Data of any other kind makes NewItem return null, which AddItem ignores.
                AddItem(NewItem(data, x, y));
            }
        }

        #endregion IDropable

        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            switch (message.MessageID)
            {
                case (int)DCSMessageIdEnum.DCS_DELETE_CONTROLF:
                    // ToList takes a snapshot first, since removing from Items while the live
                    // query is being enumerated would throw. Each index is looked up just before
                    // removal, so earlier removals cannot shift it. Example: with elements 1 and 3
                    // selected, 1 is removed, the old 3 is now at 2 and is removed at 2 from both
                    // lists.
                    foreach (CItemViewModel item in Items.Where(i => i.IsSelected).ToList())
                    {
                        int index = Items.IndexOf(item);
                        Items.RemoveAt(index);
                        // The same index is valid in the tab's list because Items mirrors its
                        // order.
                        CurrentTab.Items.RemoveAt(index);
                    }
                    SelectedItem = null;
                    PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
                    break;
                case (int)DCSMessageIdEnum.DCS_ALIGN_TOP:
                    // The elements take the top of the highest of them; each posts 207 as it moves.
                    int top = Items.Where(i => i.IsSelected).Min(i => i.OriginY);
                    foreach (CItemViewModel item in Items.Where(i => i.IsSelected))
                    {
                        // Example: selected elements at Y 40 and 25 both end at 25.
                        item.OriginY = top;
                    }
                    break;
                case (int)DCSMessageIdEnum.DCS_ALIGN_LEFT:
                    // The same as aligning the top, on X: the leftmost origin wins.
                    int left = Items.Where(i => i.IsSelected).Min(i => i.OriginX);
                    foreach (CItemViewModel item in Items.Where(i => i.IsSelected))
                    {
                        item.OriginX = left;
                    }
                    break;
                case (int)DCSMessageIdEnum.DCS_BACKGROUND:
                    SelectBackgroundImage();
                    break;
                case (int)DCSMessageIdEnum.DCS_REMOVE_BACKGROUND:
                    // A null string makes HasBackgroundImage false, so the canvas drops the
                    // picture.
                    SetBackgroundImage(null);
                    break;
                case (int)DCSMessageID.LayoutChanged:
                    // Registered before the project list, so the picture is in the layout it writes.
                    if (ScreenCaptureHelper.CurrentElement != null)
                    {
                        StoreLayoutImage(message.MessageContents as DCSUILayout);
                    }
                    break;
            }
        }

        private static CItemViewModel CreateItem(DCSUIItem item)
        {
            // The first type that matches wins. Anything matching none of them must be a
            // DCSUIItemTextBox, or the cast below fails.
            if (item is DCSUILabel) return new CLabelViewModel((DCSUILabel)item);
            if (item is DCSUIImage) return new CImageViewModel((DCSUIImage)item);
            if (item is DCSUIConnection) return new CConnectionViewModel((DCSUIConnection)item);
            if (item is DCSUIItemCheckbox) return new CCheckboxViewModel((DCSUIItemCheckbox)item);
            if (item is DCSUIFrame) return new CFrameViewModel((DCSUIFrame)item);
            if (item is DCSUILed) return new CLedViewModel((DCSUILed)item);
            // A text box that shows data has its input box; one without data is a text only.
            DCSUIItemTextBox textBox = (DCSUIItemTextBox)item;
            if (textBox.UIData != null) return new CTextAndBoxViewModel(textBox);
            return new CTextblockViewModel(textBox);
        }

        /// <summary>
        /// The element of a dropped entry: a component gives a connection mark, an event its name;
        /// a yes/no value gives a checkbox when it may be edited, else an LED; any other value a
        /// text with its input box.
        /// </summary>
        private static DCSUIItem NewItem(object data, int x, int y)
        {
            ComponentViewModel component = data as ComponentViewModel;
            if (component != null)
            {
                // Name and ComponentName both take the component's name, and the connection state
                // starts empty.
                return new DCSUIConnection { Name = component.Name, ComponentName = component.Name, ConnectionState = string.Empty, OriginX = x, OriginY = y, TextColor = "#FF000000", FontSize = 14 };
            }
            EventViewModel ev = data as EventViewModel;
            if (ev != null)
            {
                // Event text boxes get no UIData, so CreateItem shows them as a text only.
                return new DCSUIItemTextBox { Name = ev.EventName, DisplayName = ev.EventName, ItemOriginX = x, ItemOriginY = y, TextColor = "#FF000000", FontSize = 14 };
            }
            DCSUIData uiData;
            string valueType;
            CfgItemViewModel cfgItem = data as CfgItemViewModel;
            PlcItemViewModel plcItem = data as PlcItemViewModel;
            EventFieldViewModel field = data as EventFieldViewModel;
            if (cfgItem != null)
            {
                // Only configuration items bring a default value and an editable flag; PLC items
                // and event fields start with an empty value and leave IsEditable unset.
                uiData = new DCSUIData { Name = cfgItem.ItemName, SourceType = UIDataType.ConfigurationItem, ItemValue = cfgItem.CurrentCfgItem.DefaultValue ?? string.Empty, IsEditable = cfgItem.IsEditable };
                valueType = cfgItem.CurrentCfgItem.ValueType;
            }
            else if (plcItem != null)
            {
                uiData = new DCSUIData { Name = plcItem.ItemName, SourceType = UIDataType.PlcItem, ItemValue = string.Empty };
                valueType = plcItem.CurrentPlcItem.ValueType;
            }
            else if (field != null)
            {
                // The name joins event and field with a dot: event Start with field Speed gives
                // Start.Speed.
                uiData = new DCSUIData { Name = ((EventViewModel)field.Parent).EventName + "." + field.FieldName, SourceType = UIDataType.EventField, ItemValue = string.Empty };
                valueType = field.CurrentField.FieldType;
            }
            else
            {
                return null;
            }
            // Any value that is not BOOL becomes a 100 by 25 text with its input box, since its
            // UIData is set.
            if (Utility.StringToDcsDataType(valueType) != DCS_DataType.BOOL)
            {
                // The stored alignment setting is an integer that is cast to Orientation.
                return new DCSUIItemTextBox { Name = uiData.Name, DisplayName = uiData.Name, UIData = uiData, ItemValue = uiData.ItemValue, IsEditable = uiData.IsEditable, ItemOriginX = x, ItemOriginY = y, Width = 100, Height = 25, TextColor = "#FF000000", FontSize = 14, TextDirection = (Orientation)ApplicationSettings.ApplicationSettings.TextboxAlignType };
            }
            // IsEditable is set only from configuration items, so this flag decides between
            // checkbox and LED.
            if (uiData.IsEditable)
            {
                return new DCSUIItemCheckbox { Name = uiData.Name, DisplayName = uiData.Name, UIData = uiData, ItemValue = uiData.ItemValue, IsEditable = true, ItemOriginX = x, ItemOriginY = y, TextColor = "#FF000000", FontSize = 14 };
            }
            return new DCSUILed { Name = uiData.Name, DisplayName = uiData.Name, UIData = uiData, ItemValue = uiData.ItemValue, OriginX = x, OriginY = y, TextColor = "#FF000000", OnColor = "#FF008000", OffColor = "#FF808080", FontSize = 14 };
        }

        /// <summary>
        /// Adds the element to the tab and the canvas and tells that the layout changed.
        /// </summary>
        private void AddItem(DCSUIItem item)
        {
            // Null comes from NewItem for data it does not know; then nothing is added or posted.
            if (item == null)
            {
                return;
            }
            // The data item and its view model are both appended at the end, so the two lists stay
            // aligned by index.
            CurrentTab.Items.Add(item);
            Items.Add(CreateItem(item));
            PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
        }

        private void AddLabel(int x, int y)
        {
            DCSLabelDialog dialog = new DCSLabelDialog();
            // The dialog's view model is taken before it opens, and its values are read after OK.
            DCSLabelViewModel vm = (DCSLabelViewModel)dialog.DataContext;
            // ShowDialog returns a nullable bool; only true adds the element, so cancelling or
            // closing adds nothing.
            if (dialog.ShowDialog() == true)
            {
                AddItem(new DCSUILabel { Name = vm.Text, Text = vm.Text, OriginX = x, OriginY = y, TextColor = vm.TextColor, FontSize = vm.FontSize, Bold = vm.Bold, Italic = vm.Italic, Underline = vm.Underline });
            }
        }

        private void AddImage(int x, int y)
        {
            DCSImageDialog dialog = new DCSImageDialog();
            DCSImageViewModel vm = (DCSImageViewModel)dialog.DataContext;
            if (dialog.ShowDialog() == true)
            {
                // The file's bytes are stored in the item as Base64, and the name is the file name
                // without its folder.
                AddItem(new DCSUIImage { Name = Path.GetFileName(vm.ImageFile), OriginX = x, OriginY = y, Width = vm.Width, Height = vm.Height, ImageSource = Convert.ToBase64String(File.ReadAllBytes(vm.ImageFile)) });
            }
        }

        private void AddFrame(int x, int y)
        {
            DCSFrameDialog dialog = new DCSFrameDialog();
            DCSFrameViewModel vm = (DCSFrameViewModel)dialog.DataContext;
            if (dialog.ShowDialog() == true)
            {
                // The dialog gives only the size; a frame always starts with the same fixed color.
                AddItem(new DCSUIFrame { OriginX = x, OriginY = y, Width = vm.Width, Height = vm.Height, Color = "#FF000000" });
            }
        }

        private void SelectBackgroundImage()
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "Image Files|*.jpeg;*.png;*.jpg;*.gif" };
            // The dialog opens only when a tab is selected.
            if (CurrentTab != null && dialog.ShowDialog() == true)
            {
                SetBackgroundImage(Convert.ToBase64String(File.ReadAllBytes(dialog.FileName)));
            }
        }

        private void SetBackgroundImage(string image)
        {
            if (CurrentTab == null)
            {
                return;
            }
            CurrentTab.BackgroundImage = image;
            // The bindings are notified before the data-change message is posted.
            BackgroundChanged();
            PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
        }

        private void BackgroundChanged()
        {
            OnPropertyChanged("HasBackgroundImage");
            OnPropertyChanged("BackgroundImage");
            // Also posted on every tab change, since the CurrentTab setter calls this method.
            PostMediatorMessage((int)DCSMessageIdEnum.DCS_BACKGROUNDIMAGE_CHANGED, null);
        }

        /// <summary>
        /// The layout's picture, shown as the project's icon, is the canvas as it is seen.
        /// </summary>
        private static void StoreLayoutImage(DCSUILayout layout)
        {
            UIElement canvas = (UIElement)ScreenCaptureHelper.CurrentElement;
            // A canvas that is not visible is not captured, so the layout keeps its previous
            // picture.
            if (layout != null && canvas.IsVisible)
            {
                layout.ImageString = canvas.GetImageString(0.2);
            }
        }
    }
}
