/*
 * Wraps one AsPlcItem as a child node of a category in the layout tree and marks it draggable
 * through IDragable.
 */
using ASSystemDataHelper;
using WAIASDCSUIManager;
using DCS_Common;
using System;
using System.Collections.Generic;
using WelvaTo.Behavior;

namespace WelvaTo.ViewModels
{ 
    public class PlcItemViewModel : TreeViewItemViewModel, IDragable
    {
        public AsPlcItem CurrentPlcItem { get; private set; }
        public PlcItemViewModel(AsPlcItem item, CategoryViewModel parent) : base(parent, true)
        {
            CurrentPlcItem = item;
        }


        #region Public Properties 
        public string ItemName
        {
            get { return CurrentPlcItem.Name; }
        }

        public string Display
        {
            // Joins name and value type with " , ", so a name Motor1 with value type Bool gives
            // "Motor1 , Bool".
            get { return CurrentPlcItem.Name + " , " + CurrentPlcItem.ValueType; }
        } 
        #endregion

        #region IDragable Interface
        Type IDragable.DataType
        {
            // Reports CViewModelBase as the drag data type.
            get { return typeof(CViewModelBase); }
        }      
      
        void IDragable.Remove(object data)
        {
        } 
        #endregion
    }
}
