namespace WelvaTo.ViewModels
{
    using System.ComponentModel;
    using ASWpfAppNavigator;

    /// <summary>
    /// The base CViewModelBase
    /// </summary>
    public class CViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Mediator object for talking to other agents.
        /// </summary>
        private readonly Mediator _mediator;

        /// <summary>
        /// Raised on whatever thread calls the setter. Every setter in the derived view models
        /// raises it, even when the new value equals the old one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves the mediator null, so PostMediatorMessage on such an instance posts nothing and
        /// returns false.
        /// </summary>
        protected CViewModelBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CViewModelBase"/> class.
        /// </summary>
        /// <param name="mediator">
        /// The mediator.
        /// </param>
        protected CViewModelBase(Mediator mediator)
        {
            _mediator = mediator;
        }

        /// <summary>
        /// Notify other components that a data member has changed
        /// </summary>
        /// <param name="propertyName">
        /// Name of the property changed
        /// </param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets or sets the name of an item
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Posts a message to the mediator.
        /// </summary>
        /// <param name="id">
        /// The id of the message.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <returns>
        /// The post mediator message.
        /// </returns>
        protected bool PostMediatorMessage(int id, object message = null)
        {
            // Without a mediator nothing is posted. The callers here ignore the returned flag.
            if (_mediator == null)
            {
                return false;
            }

            // A fresh message is built for every post, so the receiver never sees a message that
            // was reused and then changed.
            MediatorMessage msg = new MediatorMessage();
            msg.MessageID = id;
            msg.MessageContents = message;
            this._mediator.PostMediatorMessage(msg);

            return true;
        }
    }
}
