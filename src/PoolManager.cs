/*
 * Hands out one ObjectPool per prefab name and owner. It creates and fills the pool on the first
 * request, as a child of this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public Dictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();

    public ObjectPool GetPool(PooledObjectData pooledObjectData, Owner _owner)
    {
        if (pooledObjectData != null)
        {
            ObjectPool pool = null;

            // The key is the prefab's name, plus "_" and the owner when the owner isn't none. A
            // prefab named "Laser" with no owner gives the key "Laser" and the pool object
            // "Laser_Pool". The count is read only when the pool is created.
            string goName = pooledObjectData.gameObject.name;
            if (_owner != Owner.none)
            {
                goName += "_" + _owner.ToString();
            }

            if (this.pools.TryGetValue(goName, out pool))
            {
                return pool;
            }
            else
            {
                var poolGameObject = new GameObject(goName + "_Pool");
                poolGameObject.transform.SetParent(this.transform);

                pool = poolGameObject.AddComponent<ObjectPool>();
                pool.pooledObject = pooledObjectData.gameObject;
                pool.poolSize = pooledObjectData.count;
                pool.InitializePool(_owner);
                this.pools.Add(goName, pool);
                return pool;
            }
        }

        return null;
    }
}
