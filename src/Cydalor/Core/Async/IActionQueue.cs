using System;

namespace Cydalor.Core.Async
{
    /// <summary>
    /// Queues actions from any thread to run later, in order, on the thread that calls Flush.
    /// </summary>
    public interface IActionQueue
    {
        void QueueAction(Action action);
        void Flush();
    }
}
