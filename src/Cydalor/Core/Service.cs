/*
 * BaseService fixes the Activate/Deactivate contract. Service<T> adds a factory that places each
 * service on its own GameObject that survives scene loads. Activation registers the instance under
 * T with the context, and deactivation unregisters it and destroys its object.
 */
using UnityEngine;
using Cydalor.Core;

namespace Cydalor.Core
{
    abstract public class BaseService : CoreBehaviour
    {
        abstract public void Activate();
        abstract public void Deactivate();
    }

    public class Service<T> : BaseService where T : BaseService
    {
        static public T Create()
        {
            GameObject serviceObj = new GameObject(typeof(T).ToString());
            DontDestroyOnLoad(serviceObj);
            return serviceObj.AddComponent<T>();
        }

        public override void Activate()
        {
            GetContext().RegisterService<T>(this);
        }

        public override void Deactivate()
        {
            GetContext().UnregisterService<T>();

            Destroy(gameObject);
        }
    }
}
