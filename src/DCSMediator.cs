using ASWpfAppNavigator;

namespace WelvaTo
{
    public class DCSMediator : Mediator
    {
        /// <summary>
        /// One shared instance, created when the type is first used. Every AsDialogViewModelBase
        /// passes it to ViewModelBase.
        /// </summary>
        private static readonly Mediator _Instance = new Mediator();

        public DCSMediator()
        {
        }
        public static Mediator Instance
        {
            get
            {
                return DCSMediator._Instance;
            }
        }

    }
}
