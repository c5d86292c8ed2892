/*
 * Holds at most one BaseService per type key, and the key is the generic argument T given at
 * registration rather than the instance's runtime type. Looking up a missing type or registering a
 * duplicate throws an ApplicationException naming the type, while unregistering an absent type
 * does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cydalor.Core;

namespace Cydalor.Core
{
    class ServiceRegistry : Singleton<ServiceRegistry>
    {
        Dictionary<Type, BaseService> registeredServices = new Dictionary<Type, BaseService>();

        public T GetRegisteredService<T>() where T : BaseService
        {
            Type serviceType = typeof(T);
            if (!IsServiceRegistered<T>())
            {
                throw new ApplicationException("Services.ServiceNotRegistered",
                    string.Format("Service of type {0} is not registered.", serviceType.ToString()));
            }

            // The 'as' cast yields null if the stored instance is not a T, which can happen
            // because RegisterService accepts any BaseService under key T.
            return registeredServices[serviceType] as T;
        }

        public void RegisterService<T>(BaseService service) where T : BaseService
        {
            Type serviceType = typeof(T);
            if (IsServiceRegistered<T>())
            {
                throw new ApplicationException("Services.ServiceAlreadyRegistered",
                    string.Format("Service of type {0} is already registered.", serviceType.ToString()));
            }

            registeredServices[serviceType] = service;
        }

        public void UnregisterService<T>() where T : BaseService
        {
            if (IsServiceRegistered<T>())
            {
                Type serviceType = typeof(T);
                registeredServices.Remove(serviceType);
            }
        }

        public bool IsServiceRegistered<T>() where T : BaseService
        {
            return registeredServices.ContainsKey(typeof(T));
        }
    }
}
