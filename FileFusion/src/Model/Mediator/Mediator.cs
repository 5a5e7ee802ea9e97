/*
 * Keeps a list of callbacks per token under a lock, and NotifyColleagues runs them in registration
 * order on the caller's thread, passing null as the argument when none is given.
 */
using System;
using System.Collections.Generic;

namespace FileFusion.Model.Mediator
{
    /// <summary>
    /// Application wide mediator: colleagues register a callback per token and are notified in
    /// the order they registered.
    /// </summary>
    public class Mediator : IMediator
    {
        private readonly Dictionary<MediatorToken, List<Action<object>>> _colleagues = new Dictionary<MediatorToken, List<Action<object>>>();

        public static IMediator Instance { get; } = new Mediator();

        public void Register(MediatorToken token, Action<object> callback)
        {
            lock (_colleagues)
            {
                // The first registration for a token creates its list, and a callback registered
                // twice is called twice.
                if (!_colleagues.TryGetValue(token, out var callbacks))
                {
                    callbacks = new List<Action<object>>();
                    _colleagues[token] = callbacks;
                }

                callbacks.Add(callback);
            }
        }

        public void Unregister(MediatorToken token, Action<object> callback)
        {
            lock (_colleagues)
            {
                if (_colleagues.TryGetValue(token, out var callbacks))
                {
                    // Removes only the first matching entry, and an unknown token or callback is
                    // ignored.
                    callbacks.Remove(callback);
                }
            }
        }

        public void NotifyColleagues(MediatorToken token)
        {
            NotifyColleagues(token, null);
        }

        public void NotifyColleagues(MediatorToken token, object args)
        {
            Action<object>[] callbacks;
            lock (_colleagues)
            {
                if (!_colleagues.TryGetValue(token, out var registered)) return;
                // Copying the list lets callbacks register or unregister while they are being
                // notified, and the lock is not held while they run.
                callbacks = registered.ToArray();
            }

            foreach (var callback in callbacks)
            {
                callback(args);
            }
        }
    }
}
