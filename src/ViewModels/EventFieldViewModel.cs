/*
 * Represents one field of an event as a tree node, with nested fields as child nodes. Each node
 * keeps two parents: the event, handed to the tree base as its parent, and the enclosing field in
 * ParentViewModel, which is null for top-level fields.
 */
using System;
using System.Collections.Generic;
using ASSystemDataHelper;
using WelvaTo.Behavior;

namespace WelvaTo.ViewModels
{
    public class EventFieldViewModel : TreeViewItemViewModel, IDragable
    {
        public EventFieldViewModel(AsEventField field, EventViewModel parent, EventFieldViewModel vmParent) :
            base(parent, true)
        {
            this.CurrentField = field;
            this.ParentViewModel = vmParent;
        }

        public AsEventField CurrentField
        {
            get;
            private set;
        }

        public EventFieldViewModel ParentViewModel
        {
            get;
            private set;
        }

        public string FieldName
        {
            get { return this.CurrentField.FieldName; }
        }

        public string DisplayName
        {
            // Joins name and type with " , "; for example, a field Count of type int shows "Count
            // , int".
            get { return this.CurrentField.FieldName + " , " + this.CurrentField.FieldType; }
        }

        protected override void LoadChildren()
        {
            // Children receive the same event as tree parent and this node as ParentViewModel, so
            // nesting depth shows only through ParentViewModel.
            foreach (AsEventField fieldItem in CurrentField.Fields)
            {
                Children.Add(new EventFieldViewModel(fieldItem, (EventViewModel)this.Parent, this));
            }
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

        #endregion
    }
}
