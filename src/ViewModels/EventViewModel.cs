/*
 * Tree node for one event under a category. Its children are EventFieldViewModel nodes built from
 * the event's FieldsList, each given this event as parent and no enclosing field.
 */
using System;
using System.Collections.Generic;
using ASSystemDataHelper;
using WelvaTo.Behavior;

namespace WelvaTo.ViewModels
{
    public class EventViewModel : TreeViewItemViewModel, IDragable
    {
        public EventViewModel(AsEvent ev, CategoryViewModel parent) :
            base(parent, true)
        {
            this.CurrentEvent = ev;
        }

        public AsEvent CurrentEvent
        {
            get;
            private set;
        }

        public string EventName
        {
            get { return this.CurrentEvent.EventName; }
        }

        protected override void LoadChildren()
        {
            // The null argument marks these as top-level fields; deeper fields get their enclosing
            // field from EventFieldViewModel.LoadChildren.
            foreach (AsEventField fieldItem in CurrentEvent.FieldsList)
            {
                Children.Add(new EventFieldViewModel(fieldItem, this, null));
            }
        }

       #region IDragable Members

        Type IDragable.DataType
        {
            // The drag data type is reported as CViewModelBase.
            get { return typeof(CViewModelBase); }
        }

        void IDragable.Remove(object data)
        {
            // nothing to do
        }

        #endregion
    }
}
