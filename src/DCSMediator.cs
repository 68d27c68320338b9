/*
 * Instance hands out one shared Mediator created when the class initialises; it is a plain
 * Mediator, not a DCSMediator object.
 */
using ASWpfAppNavigator;

namespace WelvaTo
{
    public class DCSMediator : ASWpfAppNavigator.Mediator
    {
        private static readonly ASWpfAppNavigator.Mediator _Instance = new ASWpfAppNavigator.Mediator();

        public DCSMediator()
        {
        }
        public static ASWpfAppNavigator.Mediator Instance
        {
            get
            {
                return DCSMediator._Instance;
            }
        }

    }
}
