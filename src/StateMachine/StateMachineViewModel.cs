/*
 * Wraps a single state machine as a selectable item that exposes its display name and a fixed
 * icon. The parameterless constructor builds a new state machine with a default name and marks the
 * item selected. The other constructor wraps an existing machine and copies its name, leaving the
 * item unselected.
 */
using System;
using System.Windows.Media.Imaging;
using ASWpfAppNavigator;
using AS_DynamicCellSUpervisorData;
using WelvaTo.Utilities;

namespace WelvaTo.StateMachine
{
    public class StateMachineViewModel : ViewModelBase
    {
        #region Data Members

        private bool _isSelected;        

        #endregion

        #region Constructors

        public StateMachineViewModel()
            : base(DCSMediator.Instance)
        {
            // DisplayName is set first because the new state machine takes its name from it.
            this.DisplayName = "New State Machine";            
            this.CurrentStateMachine = new AS_StateMachine(this.DisplayName);            
            this.IsSelected = true;
        }

        public StateMachineViewModel(AS_StateMachine sm)
            : base(DCSMediator.Instance)
        {
            this.CurrentStateMachine = sm;                       

            // A null machine leaves DisplayName null and the item unselected.
            if (sm != null)
            {
                this.DisplayName = sm.Name;
            }
        }
                    
        #endregion
         
        #region Properties

        public AS_StateMachine CurrentStateMachine
        {
            get;
            set;
        }

        public BitmapImage StateMachineIcon
        {
            get
            {
                // The image is loaded on every read and is not cached.
                return GetStateMachineIcon();
            }
        }

        public string DisplayName
        {
            get;
            set;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                _isSelected = value;
                OnPropertyChanged("IsSelected");
                OnPropertyChanged("LayoutIcon");
            }
        }
                
        #endregion        

        #region Icons
        // This is a place-holder for state machine icon

        private BitmapImage GetStateMachineIcon()
        {
            try
            {
                return Utility.LoadImageFromResourceBrush("IconTealLogo_xaml", 96, 32);
            }
            catch (Exception)
            {
                return Utility.LoadImageFromResourceBrush("IconTealLogo_xaml", 96, 32);
            }
        }
        #endregion
     }
}
