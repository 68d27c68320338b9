/*
 * Base node for the state machine tree: each item keeps its parent, an observable list of
 * children, and expansion and selection flags for a TreeView. Children are added from outside
 * rather than loaded on demand. Selecting an item reports it to
 * StateMachineCanvasViewModel.Instance(), the same object ActionViewModel uses to flag edits.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using WelvaTo.Behavior;

namespace WelvaTo.StateMachine
{
    public class SmTreeViewModelBase : INotifyPropertyChanged
    {
        #region Data

        /// <summary>
        /// Created at its declaration so both constructors get a list. The reference never changes,
        /// so bindings to Children stay attached to the same collection.
        /// </summary>
        readonly ObservableCollection<SmTreeViewModelBase> _children = new ObservableCollection<SmTreeViewModelBase>();
        readonly SmTreeViewModelBase _parent;

        bool _isExpanded;
        bool _isSelected;

        #endregion // Data

        #region Constructors

        /// <summary>
        /// Leaves Parent null, as for a root item.
        /// </summary>
        protected SmTreeViewModelBase() { }

        protected SmTreeViewModelBase(SmTreeViewModelBase parent)
        {
            this._parent = parent;
        }

        #endregion // Constructors

        #region Presentation Members

        #region Children

        /// <summary>
        /// Returns the child items of this item.
        /// </summary>
        public ObservableCollection<SmTreeViewModelBase> Children
        { get { return this._children; } }

        #endregion // Children

        #region Parent

        /// <summary>
        /// Returns the parent of this item.
        /// </summary>
        public SmTreeViewModelBase Parent
        { get { return _parent; } }

        #endregion // Parent

        #region IsExpanded

        /// <summary>
        /// Gets/sets whether the TreeViewItem
        /// associated with this object is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return this._isExpanded; }
            set
            {
                // Unlike the event tree base, expanding here neither opens ancestors nor loads
                // children.
                if (value != this._isExpanded)
                {
                    this._isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }
            }
        }

        #endregion // IsExpanded

        #region IsSelected

        /// <summary>
        /// Gets/sets whether the TreeViewItem
        /// associated with this object is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (value != this._isSelected)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                    // Only a change to true is reported to the canvas; deselecting sends nothing.
                    if (this._isSelected)
                    {
                        WelvaTo.StateMachine.StateMachineCanvasViewModel.Instance().SetSelectedItem(this);
                    }
                }
            }
        }

     #endregion // IsSelected

        #endregion // Presentation Members

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, reading the event into a local
        /// once before the check.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion // INotifyPropertyChanged Members
    }
}
