using Cydalor.Core.Event;

namespace Cydalor.Core
{
    /// <summary>
    /// The app-wide context: the registered services and the global event dispatcher.
    /// </summary>
    public class CoreContext : Singleton<CoreContext>
    {
        EventDispatcher mEventDispatcher = new EventDispatcher();

        /// <summary>
        /// A service destroyed without Deactivate (e.g. by the engine tearing every object down)
        /// gives its slot up to the new one.
        /// </summary>
        public void RegisterService<T>(BaseService service) where T : BaseService
        {
            var registry = ServiceRegistry.Instance;
            if (registry.IsServiceRegistered<T>() && registry.GetRegisteredService<T>() == null)
            {
                registry.UnregisterService<T>();
            }
            registry.RegisterService<T>(service);
        }

        public void UnregisterService<T>() where T : BaseService
        {
            ServiceRegistry.Instance.UnregisterService<T>();
        }

        /// <summary>
        /// Throws ApplicationException when no service of type T is registered.
        /// </summary>
        public T GetService<T>() where T : BaseService
        {
            return ServiceRegistry.Instance.GetRegisteredService<T>();
        }

        public EventDispatcher GetEventDispatcher()
        {
            return mEventDispatcher;
        }
    }
}
