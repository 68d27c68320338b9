/*
 * Roots one event in the event browser tree with no parent, and passes its owner and destination
 * flag on to every field node it creates.
 */
using ASSystemDataHelper;


namespace WelvaTo.StateMachine
{
    public class SmEventViewModel : EventTreeViewModelBase
    {
        public SmEventViewModel(AsEvent ev, string owner, bool isDestinationItem)
            : base(null, true, owner, isDestinationItem)
        {
            CurrentEvent = ev;
        }

        public AsEvent CurrentEvent { get; private set; }

        public string Name
        {
            get
            {
                if (CurrentEvent != null)
                {
                    return CurrentEvent.EventName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Top-level fields get this event as Parent and no field parent, and they are built only
        /// when this node is first expanded.
        /// </summary>
        protected override void LoadChildren()
        {
            foreach (AsEventField field in CurrentEvent.FieldsList)
            {
                this.Children.Add(new SmEventFieldViewModel(field, this, null, this.Owner, this.IsDestinationItem));
            }
        }
    }
}
