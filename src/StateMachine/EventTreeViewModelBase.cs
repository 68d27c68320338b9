/*
 * Provides a lazily loaded tree node for browsing events and their fields in the action, trigger
 * and custom-field dialogs. A node built with loadChildren holds a shared placeholder child so the
 * tree shows an expander. The first set of IsExpanded removes the placeholder and calls
 * LoadChildren, which subclasses override to add the real children. Expanding a node also expands
 * each of its ancestors in turn. Selecting a node reports it to the dialog named by its Owner
 * string, as a destination or a source according to IsDestinationItem.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using ASSystemDataHelper;


namespace WelvaTo.StateMachine
{
    public class EventTreeViewModelBase : INotifyPropertyChanged
    {
        #region Data

        readonly ObservableCollection<EventTreeViewModelBase> _children;
        readonly EventTreeViewModelBase _parent;

        bool _isExpanded;
        bool _isSelected;
        readonly string _owner;
        readonly bool _isDestinationItem;

        #endregion // Data

        #region Constructors

        /// <summary>
        /// Used only to build DummyChild; it leaves the parent, owner and flags at their defaults
        /// and adds no placeholder.
        /// </summary>
        protected EventTreeViewModelBase()
        {
            _children = new ObservableCollection<EventTreeViewModelBase>();
        }

        /// <summary>
        /// owner decides which dialog hears about a selection, and isDestinationItem picks
        /// SetSelectedItem over SetSelectedSource.
        /// </summary>
        protected EventTreeViewModelBase(EventTreeViewModelBase parent, bool loadChildren, string owner, bool isDestinationItem)
        {
            _parent = parent;
            _children = new ObservableCollection<EventTreeViewModelBase>();
            _owner = owner;
            _isDestinationItem = isDestinationItem;

            if (loadChildren)
            {
                _children.Add(DummyChild);
            }
        }

        #endregion // Constructors

        #region Presentation Members

        #region Children

        /// <summary>
        /// Returns the child items of this item.
        /// </summary>
        public ObservableCollection<EventTreeViewModelBase> Children
        {
            get 
            {
                return this._children; 
            }
        }

        #endregion // Children

        #region Parent

        /// <summary>
        /// Returns the parent of this item.
        /// </summary>
        public EventTreeViewModelBase Parent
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
                if (value != this._isExpanded)
                {
                    this._isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

                // Runs whenever the node is expanded after the set, not only when the value
                // changed. Each parent's setter does the same, so the whole chain up to the root
                // opens.
                if (this._isExpanded && _parent != null)
                {
                    _parent.IsExpanded = true;
                }

                // Runs on any set, including false, so the placeholder is swapped for real
                // children the first time IsExpanded is assigned. Later sets find no placeholder
                // and never load again.
                if (this.HasDummyChild)
                {
                    this.Children.Remove(DummyChild);
                    this.LoadChildren();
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

                    // Only a change to true is reported; deselecting notifies no dialog.
                    if (this._isSelected)
                    {
                        // Owner values other than "Action", "Trigger" and "Entry" are ignored.
                        // "Entry" always reports a source, whatever IsDestinationItem says.
                        if (this.Owner == "Action")
                        {
                            if (IsDestinationItem)
                            {
                                WelvaTo.StateMachineDialogs.DCSActionViewModel.Instance().SetSelectedItem(this);
                            }
                            else
                            {
                                WelvaTo.StateMachineDialogs.DCSActionViewModel.Instance().SetSelectedSource(this);
                            }
                        }
                        else if (this.Owner == "Trigger")
                        {
                            if (IsDestinationItem)
                            {
                                WelvaTo.StateMachineDialogs.DCSTriggerViewModel.Instance().SetSelectedItem(this);
                            }
                            else
                            {
                                WelvaTo.StateMachineDialogs.DCSTriggerViewModel.Instance().SetSelectedSource(this);
                            }
                        }
                        else if (this.Owner == "Entry")
                        {
                            WelvaTo.StateMachineDialogs.DCSCustomFieldsViewModel.Instance().SetSelectedSource(this);
                        }
                    }
                }
            }
        }

        public string Owner
        { get { return _owner;} }

        public bool IsDestinationItem
        {
            get { return _isDestinationItem; }
        }
        #endregion // IsSelected

        #endregion // Presentation Members

        #region LoadChildren

        /// <summary>
        /// Invoked when the child items need to be loaded on demand.
        /// Subclasses can override this to populate the Children collection.
        /// </summary>
        protected virtual void LoadChildren()
        {

        }  // protected virtual void LoadChildren()

        #endregion  // LoadChildren

        #region HasDummyChild

        /// <summary>
        /// Returns true if this object's Children have not yet been populated.
        /// </summary>
        public bool HasDummyChild
        {
            // Compares by reference against the single shared DummyChild, so a node counts as
            // unloaded only while that placeholder is its one child.
            get { return this.Children.Count == 1 && this.Children[0] == DummyChild; }
        }

        #endregion // HasDummyChild

        #region DummyChild

        /// <summary>
        /// Placeholder child that lets a TreeViewItem show an expander
        /// before its real children are loaded.
        /// </summary>
        static readonly EventTreeViewModelBase DummyChild = new EventTreeViewModelBase();
             
        #endregion // DummyChild

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local before the null check, so a subscriber removed between the
        /// check and the call cannot lead to a null invocation.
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
