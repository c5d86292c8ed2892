using System;
using System.Collections.Generic;

namespace Cydalor.Core.Event
{
    /// <summary>
    /// Delivers events by their type to the handlers subscribed for that type, in subscription
    /// order.
    /// </summary>
    public class EventDispatcher
    {
        Dictionary<Type, object> mHandles = new Dictionary<Type, object>();

        public EventHandle<T> Subscribe<T>(Action<T> handler)
        {
            var handle = new EventHandle<T>(handler);
            GetHandles<T>().Add(handle);
            return handle;
        }

        /// <summary>
        /// An unknown or null handle is ignored.
        /// </summary>
        public void Unsubscribe<T>(EventHandle<T> handle)
        {
            GetHandles<T>().Remove(handle);
        }

        /// <summary>
        /// Handlers run on a copy of the list, so a handler may subscribe or unsubscribe while the
        /// event is being delivered.
        /// </summary>
        public void DispatchEvent<T>(T evt)
        {
            foreach (var handle in GetHandles<T>().ToArray())
            {
                handle.Handler(evt);
            }
        }

        List<EventHandle<T>> GetHandles<T>()
        {
            object handles;
            if (!mHandles.TryGetValue(typeof(T), out handles))
            {
                handles = new List<EventHandle<T>>();
                mHandles.Add(typeof(T), handles);
            }
            return (List<EventHandle<T>>)handles;
        }
    }
}
