/*
 * Fixed tree entry named "Frame" under a category, draggable with data type CViewModelBase; it
 * holds no item and does nothing when removed.
 */
using System;
using System.Collections.Generic;
using WelvaTo.Behavior;

namespace WelvaTo.ViewModels
{
    class FrameViewModel : TreeViewItemViewModel, IDragable
    {
        public FrameViewModel(CategoryViewModel parent) :
            base(parent, true)
        {
            this.Name = "Frame";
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
