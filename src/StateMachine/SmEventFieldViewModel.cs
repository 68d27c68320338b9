/*
 * Shows one event field as a lazily expandable node. A field can hold nested fields, which are
 * loaded into Children the first time the node is expanded.
 */
using ASSystemDataHelper;
using WelvaTo.StateMachineDialogs;


namespace WelvaTo.StateMachine
{
    public class SmEventFieldViewModel : EventTreeViewModelBase
    {
        /// <summary>
        /// Parent is always the owning SmEventViewModel, even for nested fields, while vmParent
        /// links to the enclosing field and is null at the top level. Setting IsExpanded therefore
        /// opens the event node, not the enclosing field.
        /// </summary>
        public SmEventFieldViewModel(AsEventField field, SmEventViewModel parent, SmEventFieldViewModel vmParent, string owner, bool isDestinationItem)
            : base(parent, true, owner, isDestinationItem)
        {
            CurrentField = field;            
            ParentViewModel = vmParent;
        }

        public AsEventField CurrentField { get; private set; }

        public SmEventFieldViewModel ParentViewModel { get; private set; }

        public string FieldName
        {
            get
            {
                if (CurrentField != null)
                {
                    return CurrentField.FieldName;
                }

                return string.Empty;
            }
        }


        public string DisplayName
        {
            get
            {
                if(CurrentField != null)
                {
                    // Joins name and type with " , ", so a field named Speed shows as "Speed , "
                    // followed by its FieldType text.
                    return CurrentField.FieldName + " , " + CurrentField.FieldType;
                }

                return string.Empty;
            }
        }

        protected override void LoadChildren()
        {       
            // Every nested field is created with a placeholder, so it shows an expander even when
            // its own Fields list is empty.
            foreach (AsEventField fd in CurrentField.Fields)
            {
                this.Children.Add(new SmEventFieldViewModel(fd, (SmEventViewModel)Parent, this, this.Owner, this.IsDestinationItem));
            }
        }
    }
}
