using System;

namespace FileFusion.Model.Mediator
{
    /// <summary>
    /// Interface of Mediator
    /// </summary>
    public interface IMediator
    {
        /// <summary>
        /// Registers an object with its callback method 
        /// </summary>
        /// <param name="token">Mediator token in which to register an object.</param>
        /// <param name="callback">Callback method of an object.</param>
        void Register(MediatorToken token, Action<object> callback);
        /// <summary>
        /// Unregisters an object
        /// </summary>
        /// <param name="token">Mediator token in which to unregister an object.</param>
        /// <param name="callback">Callback method of an object.</param>
        void Unregister(MediatorToken token, Action<object> callback);
        /// <summary>
        /// Notifies the Colleagues
        /// </summary>
        /// <param name="token">Mediator token.</param>
        void NotifyColleagues(MediatorToken token);
        /// <summary>
        /// Notifies the Colleagues
        /// </summary>
        /// <param name="token">Mediator token.</param>
        /// <param name="args">Objects passed to the Colleagues callback method.</param>
        void NotifyColleagues(MediatorToken token, object args);
    }
}
