// Stand-in for the maker's ASWpfAppNavigator.ViewModelBase, written from its callers in src/.
using System.ComponentModel;

namespace ASWpfAppNavigator
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Mediator _mediator;

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewModelBase()
        {
        }

        public ViewModelBase(Mediator mediator)
        {
            _mediator = mediator;
        }

        public string Name { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void MediatorRegister(int messageId)
        {
            if (_mediator != null)
            {
                _mediator.Register(messageId, this);
            }
        }

        public bool PostMediatorMessage(int messageId, object contents = null)
        {
            if (_mediator == null)
            {
                return false;
            }
            _mediator.PostMediatorMessage(new MediatorMessage { MessageID = messageId, MessageContents = contents });
            return true;
        }

        internal void ReceiveMediatorMessage(MediatorMessage message)
        {
            OnMediatorMessageReceived(message);
        }

        protected virtual void OnMediatorMessageReceived(MediatorMessage message)
        {
        }
    }
}
