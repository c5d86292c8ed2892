using System;
using System.Collections.Generic;

namespace Cydalor.Core.Async
{
    /// <summary>
    /// Collects actions from any thread and runs them later on the thread that calls Flush.
    /// </summary>
    public class ActionQueue : IActionQueue
    {
        private object actionQueueLock = new object();
        private List<Action> mActionQueue = new List<Action>();

        public void QueueAction(Action action)
        {
            lock (actionQueueLock)
            {
                mActionQueue.Add(action);
            }
        }

        /// <summary>
        /// This should be called typically every frame when you want to reduce the
        /// coupling between the async operations and Unity engine threads.
        /// </summary>
        public void Flush()
        {
            // The count is read outside the lock, so an action added at that moment may wait until
            // the next Flush.
            if (mActionQueue.Count > 0)
            {
                Action[] actions = null;
                lock (actionQueueLock)
                {
                    // The queue is copied and cleared inside the lock, then run outside it, so
                    // actions can queue new work without deadlock; that new work runs on the next
                    // Flush.
                    actions = mActionQueue.ToArray();
                    mActionQueue.Clear();
                }

                if(actions != null)
                {
                    foreach(var act in actions)
                    {
                        act();
                    }
                }
            }
        }
    }
}
