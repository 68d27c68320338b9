/*
 * Base for tree nodes that load their children lazily. A node built with loadChildren true holds
 * one shared placeholder child, so the tree can show it as expandable before anything is loaded.
 * The first assignment to IsExpanded removes the placeholder and calls LoadChildren, which a
 * subclass overrides to fill Children. Expanding a node also expands each ancestor up to the root.
 */
using System.Collections.ObjectModel;

namespace WelvaTo.ViewModels
{
    public class TreeViewItemViewModel : CViewModelBase
    {
        /// <summary>
        /// One instance shared by every node as the placeholder; HasDummyChild compares against it
        /// by reference.
        /// </summary>
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        private readonly ObservableCollection<TreeViewItemViewModel> _children = new ObservableCollection<TreeViewItemViewModel>();
        private readonly TreeViewItemViewModel _parent;
        private bool _isExpanded;
        private bool _isSelected;

        /// <summary>
        /// Used only to build the placeholder, which has no parent and no children.
        /// </summary>
        private TreeViewItemViewModel()
        {
            Name = "LayoutElement";
        }

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool loadChildren)
        {
            Name = "LayoutElement";
            _parent = parent;

            if (loadChildren)
            {
                _children.Add(DummyChild);
            }
        }

        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.  
                if (_isExpanded && _parent != null)
                {
                    // Each ancestor's setter runs in turn, so this climbs until a node with no
                    // parent.
                    _parent.IsExpanded = true;
                }

                // Lazy load the child items, if necessary.
                if (this.HasDummyChild)
                {
                    // Runs on any assignment, false included; once removed, HasDummyChild is
                    // false, so later assignments skip loading.
                    this.Children.Remove(DummyChild);
                    this.LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool HasDummyChild
        {
            get { return this.Children.Count == 1 && this.Children[0] == DummyChild; }
        }
        
        /// <summary>
        /// Invoked when the child items need to be loaded on demand.
        /// Subclasses can override this to populate the Children collection.
        /// </summary>
        protected virtual void LoadChildren()
        {

        }
    }
}
