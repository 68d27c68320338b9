using System;
using WelvaTo.Behavior;

namespace WelvaTo.ViewModels
{
    /// <summary>
    /// Entry of one component name in the category tree, dragged onto a layout as its connection
    /// mark.
    /// </summary>
    class ComponentViewModel : TreeViewItemViewModel, IDragable
    {
        public ComponentViewModel(string name, CategoryViewModel parent) :
            base(parent, false)
        {
            this.Name = name;
        }

        #region IDragable Members

        Type IDragable.DataType
        {
            get { return typeof(CViewModelBase); }
        }

        void IDragable.Remove(object data)
        {
            // nothing to do
        }

        #endregion Members
    }
}
