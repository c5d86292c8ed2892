using UnityEngine;
using Cydalor.Core.Event;

namespace Cydalor.Core
{
    /// <summary>
    /// Base of the framework's behaviours. Gives access to the app context and to an event
    /// dispatcher for this object's own events, shared by every CoreBehaviour on the object.
    /// </summary>
    public class CoreBehaviour : MonoBehaviour
    {
        const string kEventDispatcherKey = "EventDispatcher";

        /// <summary>
        /// Each CoreBehaviour holds one reference to its object's data until it is destroyed.
        /// </summary>
        protected virtual void Awake()
        {
            GameObjectDataRegistry.Instance.AddGameObjectReference(gameObject.GetInstanceID());
        }

        protected virtual void Start() { }

        protected virtual void Update() { }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        protected virtual void OnDestroy()
        {
            GameObjectDataRegistry.Instance.RemoveGameObjectReference(gameObject.GetInstanceID());
        }

        public CoreContext GetContext()
        {
            return CoreContext.Instance;
        }

        /// <summary>
        /// The dispatcher is created on first use and kept in the object's data.
        /// </summary>
        public EventDispatcher GetEventDispatcher()
        {
            var registry = GameObjectDataRegistry.Instance;
            int instanceId = gameObject.GetInstanceID();
            var dispatcher = registry.GetGameObjectData<EventDispatcher>(instanceId, kEventDispatcherKey);
            if (dispatcher == null)
            {
                dispatcher = new EventDispatcher();
                registry.SetGameObjectData<EventDispatcher>(instanceId, kEventDispatcherKey, dispatcher);
            }
            return dispatcher;
        }
    }
}
