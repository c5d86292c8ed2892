using Cydalor.Core.Event;

namespace Cydalor.Core
{
    /// <summary>
    /// The app-wide context: the registered services and the global event dispatcher.
    /// </summary>
    public class CoreContext : Singleton<CoreContext>
    {
        EventDispatcher mEventDispatcher = new EventDispatcher();

        public void RegisterService<T>(BaseService service) where T : BaseService
        {
            ServiceRegistry.Instance.RegisterService<T>(service);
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
