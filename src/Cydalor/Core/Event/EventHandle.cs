using System;

namespace Cydalor.Core.Event
{
    /// <summary>
    /// One subscription of an EventDispatcher; pass it back to Unsubscribe.
    /// </summary>
    public class EventHandle<T>
    {
        internal readonly Action<T> Handler;

        internal EventHandle(Action<T> handler)
        {
            Handler = handler;
        }
    }
}
