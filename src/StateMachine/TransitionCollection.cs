/*
 * Names three list types, for transitions, actions and triggers. Each has an empty constructor and
 * one that copies the items of a given sequence into a new, separate list.
 */
using System.Collections.Generic;
using AS_DynamicCellSUpervisorData;
using WAIASDCSStringsLibrary;


namespace WelvaTo.StateMachine
{
    public class TransitionCollection : List<AS_Transition>
    {
        public TransitionCollection()
            : base()
        {
        }

        /// <summary>
        /// A null sequence makes the List constructor throw ArgumentNullException.
        /// </summary>
        public TransitionCollection(IEnumerable<AS_Transition> prototype)
            : base(prototype)
        {
        }
    }

    public class ActionCollection : List<AS_Data>
    {
        public ActionCollection()
            : base()
        {
        }

        public ActionCollection(IEnumerable<AS_Data> prototype)
            : base(prototype)
        {
        }
    }

    public class TriggerCollection : List<AS_Trigger>
    {
        public TriggerCollection()
            : base()
        {
        }

        public TriggerCollection(IEnumerable<AS_Trigger> prototype)
            : base(prototype)
        {
        }
    }
}
