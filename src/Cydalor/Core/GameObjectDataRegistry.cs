/*
 * Keeps a per-object VarDictionary of keyed values and a separate reference count, both keyed by
 * GameObject instance ID. Callers add and remove references as owners come and go. When a removal
 * brings the count to zero or below, the stored data for that ID is discarded. Data can be written
 * before any reference exists, and reads for an ID with no data return the type's default.
 */
using UnityEngine;
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.Utility;

namespace Cydalor.Core
{
    class GameObjectDataRegistry : Singleton<GameObjectDataRegistry>
    {
        // Maps GameObject instance IDs to associated data
        Dictionary<int, VarDictionary> gameObjectDataRegistry = new Dictionary<int, VarDictionary>();
        // Maps GameObject instance IDs to their ref counts
        Dictionary<int, int> gameObjectRefCount = new Dictionary<int, int>();

        public void AddGameObjectReference(int instanceId)
        {
            // A first reference starts the count at 1, and each later call adds one.
            if (gameObjectRefCount.ContainsKey(instanceId))
            {
                gameObjectRefCount[instanceId]++;
            }
            else
            {
                gameObjectRefCount.Add(instanceId, 1);
            }
        }

        public void RemoveGameObjectReference(int instanceId)
        {
            // IDs that were never referenced are ignored, so a stray remove leaves any data stored
            // under them untouched.
            if (gameObjectRefCount.ContainsKey(instanceId))
            {
                // NOTE: Can potentially go negative
                gameObjectRefCount[instanceId]--;
                
                if (gameObjectRefCount[instanceId] <= 0)
                {
                    // Clean up data
                    gameObjectDataRegistry.Remove(instanceId);
                }
            }
        }

        public void SetGameObjectData<T>(int instanceId, string key, T data)
        {
            VarDictionary objectData = null;
            // The bucket is created on first write, so no reference has to be added beforehand;
            // the key and value are then handed to SetVar.
            if (!gameObjectDataRegistry.ContainsKey(instanceId))
            {
                // Create the data dictionary if it doesn't exist
                objectData = new VarDictionary();
                gameObjectDataRegistry.Add(instanceId, objectData);
            }
            else
            {
                objectData = gameObjectDataRegistry[instanceId];
            }

            objectData.SetVar<T>(key, data);
        }

        public T GetGameObjectData<T>(int instanceId, string key)
        {
            // A missing ID yields default(T) (null, 0 or false) without consulting VarDictionary;
            // a present ID defers to GetVar for missing keys.
            if (gameObjectDataRegistry.ContainsKey(instanceId))
            {
                var objectData = gameObjectDataRegistry[instanceId];
                return objectData.GetVar<T>(key);
            }

            return default(T);
        }
    }
}
