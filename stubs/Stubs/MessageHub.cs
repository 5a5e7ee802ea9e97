// Stand-in for the Easy.MessageHub package (not served by the registry): an in-process
// publish/subscribe hub that hands each message to the handlers subscribed to its type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Easy.MessageHub
{
    public interface IMessageHub
    {
        Guid Subscribe<T>(Action<T> action);

        void Publish<T>(T message);
    }

    public class MessageHub : IMessageHub
    {
        private readonly object _lock = new object();
        private readonly List<(Guid Token, Type Type, Action<object> Handler)> _subscriptions = new();

        public Guid Subscribe<T>(Action<T> action)
        {
            var token = Guid.NewGuid();
            lock (_lock)
            {
                _subscriptions.Add((token, typeof(T), message => action((T)message)));
            }

            return token;
        }

        /// <summary>
        /// Runs the handlers on the calling thread, in the order they subscribed; a handler for a
        /// base type also receives the derived messages.
        /// </summary>
        public void Publish<T>(T message)
        {
            var type = message?.GetType() ?? typeof(T);
            List<Action<object>> handlers;
            lock (_lock)
            {
                handlers = _subscriptions.Where(s => s.Type.IsAssignableFrom(type)).Select(s => s.Handler).ToList();
            }

            foreach (var handler in handlers)
            {
                handler(message);
            }
        }
    }
}
