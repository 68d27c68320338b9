/*
 * Wraps one DCSUITab for the tab list and keeps its own copy of the display name along with a
 * selection flag. Changes to either are announced through OnPropertyChanged. As a drag source it
 * reports TabViewModel as its data type. When asked to remove itself, it passes itself to
 * AvailableTabsViewModel.Instance().Remove.
 */
using System;
using ASWpfAppNavigator;
using DCSUIComponent;
using WelvaTo.Behavior;

namespace WelvaTo.ViewModels
{
    /// <summary>
    /// An entry of the tab list: one tab of the open layout, dragged to reorder.
    /// </summary>
    public class TabViewModel : ViewModelBase, IDragable
    {
        private string _displayName;
        private bool _isSelected;

        public TabViewModel()
        {
        }

        /// <summary>
        /// The name is read once into the field, with no change notice. The DisplayName setter
        /// writes only to _displayName and never back to the tab.
        /// </summary>
        public TabViewModel(DCSUITab tab)
        {
            CurrentTab = tab;
            _displayName = tab.DisplayName;
        }

        public DCSUITab CurrentTab { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The same tab reference is shared and the name is copied, while IsSelected keeps its
        /// value. Only the name change is announced, because CurrentTab raises no notice. A null
        /// source throws.
        /// </summary>
        public void Copy(TabViewModel source)
        {
            CurrentTab = source.CurrentTab;
            DisplayName = source.DisplayName;
        }

        Type IDragable.DataType
        {
            get { return typeof(TabViewModel); }
        }

        /// <summary>
        /// The data argument is ignored, so the item always removes itself.
        /// </summary>
        void IDragable.Remove(object data)
        {
            AvailableTabsViewModel.Instance().Remove(this);
        }
    }
}
