/*
 * Collects actions under a lock and runs them in batches: Flush snapshots and clears the list
 * inside the lock, then invokes outside it, so actions can queue more.
 */
using System;
using System.Collections.Generic;

public class ActionQueue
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
	
	public void Flush()
	{
		if (mActionQueue.Count > 0)
		{
			Action[] actions = null;
			lock (actionQueueLock)
			{
				actions = mActionQueue.ToArray();
				mActionQueue.Clear();
			}

			if (actions != null)
			{
				foreach (Action a in actions)
				{
					a();
				}
			}
		}
	}
}
