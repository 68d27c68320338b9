/*
 * Fixed tree entry named "Image" under a category, draggable with data type CViewModelBase; it
 * holds no item and ignores removal after a drag.
 */
using System;
using System.Collections.Generic;
using WelvaTo.Behavior;

namespace WelvaTo.ViewModels
{
    class ImageViewModel : TreeViewItemViewModel, IDragable
    {
        public ImageViewModel(CategoryViewModel parent) :
            base(parent, true)
        {
            this.Name = "Image";
        }

        #region IDragable Members

        Type IDragable.DataType
        {
            get  { return typeof(CViewModelBase); }
        }

        void IDragable.Remove(object data)
        {
            // nothing to do
        }
        
        #endregion Members
    }
}
