// Stand-in for the maker's ASWpfAppNavigator library (mediator, view-model base, commands),
// written from its callers in src/: a post reaches every view model registered for its id,
// the poster included, at once and in the order they registered.
using System;
using System.Collections.Generic;

namespace ASWpfAppNavigator
{
    public class MediatorMessage
    {
        public int MessageID { get; set; }

        public object MessageContents { get; set; }
    }

    public class Mediator
    {
        private readonly Dictionary<int, List<WeakReference<ViewModelBase>>> _registrations = new Dictionary<int, List<WeakReference<ViewModelBase>>>();

        public void Register(int messageId, ViewModelBase receiver)
        {
            List<WeakReference<ViewModelBase>> receivers;
            if (!_registrations.TryGetValue(messageId, out receivers))
            {
                receivers = new List<WeakReference<ViewModelBase>>();
                _registrations.Add(messageId, receivers);
            }
            receivers.Add(new WeakReference<ViewModelBase>(receiver));
        }

        public void PostMediatorMessage(MediatorMessage msg)
        {
            List<WeakReference<ViewModelBase>> receivers;
            if (!_registrations.TryGetValue(msg.MessageID, out receivers))
            {
                return;
            }
            receivers.RemoveAll(r => !r.TryGetTarget(out _));
            foreach (WeakReference<ViewModelBase> reference in receivers.ToArray())
            {
                ViewModelBase receiver;
                if (reference.TryGetTarget(out receiver))
                {
                    receiver.ReceiveMediatorMessage(msg);
                }
            }
        }
    }
}
