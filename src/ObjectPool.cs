/*
 * Keeps a fixed number of clones of one prefab under its own transform and hands out the first
 * inactive one on request. InitializePool must run once before any Activate call. It builds every
 * clone, initializes it through its IPoolable component and gives its IOwner components the owner.
 * A clone counts as free whenever it is inactive, so pooled objects go back to the pool just by
 * deactivating themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    private class PooledGameObject
    {
        public IPoolable iPoolable;
        public GameObject go;
        public Transform trsf;
        public Transform parent;

        public PooledGameObject(GameObject Go, Transform Trsf, Transform Parent, IPoolable IPoolable)
        {
            this.iPoolable = IPoolable;
            this.go = Go;
            this.trsf = Trsf;
            this.parent = Parent;
        }
    }

    public GameObject pooledObject;
    public int poolSize;
    private List<PooledGameObject> pooledGameObjects;

    private Transform trsf;

    public void InitializePool(Owner _owner)
    {
        this.trsf = this.transform;

        this.pooledGameObjects = new List<PooledGameObject>();

        // The template is switched off while cloning so each clone is created inactive and stays
        // free until handed out; its own active state is restored afterwards.
        bool pooledObjectActive = this.pooledObject.activeSelf;
        this.pooledObject.SetActive(false);

        for (int j = 0; j < this.poolSize; j++)
        {
            GameObject go = Instantiate(this.pooledObject, this.trsf);

            // The prefab must carry an IPoolable component, since Initialize is called on it right
            // away.
            PooledGameObject pooledGameObject = new PooledGameObject(go, go.transform, this.trsf,
                go.GetComponent<IPoolable>());
               
            pooledGameObject.iPoolable.Initialize();

            IOwner[] iOwners = pooledGameObject.go.GetComponents<IOwner>();
            foreach (IOwner iOwner in iOwners)
            {
                iOwner.SetOwner(_owner);
            }

            this.pooledGameObjects.Add(pooledGameObject);
        }

        this.pooledObject.SetActive(pooledObjectActive);
    }

    /// <summary>
    /// Scans from the first clone and returns the first inactive one after enabling it, or null
    /// when all poolSize clones are in use. poolSize must not change after InitializePool, because
    /// the loops index the list by it.
    /// </summary>
    public GameObject Activate()
    {
        for (int j = 0; j < this.poolSize; j++)
        {
            if (!this.pooledGameObjects[j].go.activeSelf)
            {
                this.pooledGameObjects[j].iPoolable.Enable();
                return this.pooledGameObjects[j].go;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Works like Activate, but the parent goes to the clone before Enable, so it is in place when
    /// the clone turns on.
    /// </summary>
    public GameObject ActivateAndSetParent(Transform parent)
    {
        for (int j = 0; j < this.poolSize; j++)
        {
            if (!this.pooledGameObjects[j].go.activeSelf)
            {
                this.pooledGameObjects[j].iPoolable.SetParent(parent);
                this.pooledGameObjects[j].iPoolable.Enable();
                return this.pooledGameObjects[j].go;
            }
        }

        return null;
    }
    
    public GameObject ActivateAndSetPosition(Vector3 position)
    {
        for (int j = 0; j < this.poolSize; j++)
        {
            if (!this.pooledGameObjects[j].go.activeSelf)
            {
                // The position is local to the pool's transform and is set before Enable.
                this.pooledGameObjects[j].trsf.localPosition = position;
                this.pooledGameObjects[j].iPoolable.Enable();
                return this.pooledGameObjects[j].go;
            }
        }

        return null;
    }
    
    public GameObject ActivateAndSetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        for (int j = 0; j < this.poolSize; j++)
        {
            if (!this.pooledGameObjects[j].go.activeSelf)
            {
                this.pooledGameObjects[j].trsf.localPosition = position;
                this.pooledGameObjects[j].trsf.localRotation = rotation;
                this.pooledGameObjects[j].iPoolable.Enable();
                return this.pooledGameObjects[j].go;
            }
        }

        return null;
    }
    
    public GameObject ActivateAndSetPositionAndDirection(Vector3 position, Vector3 direction)
    {
        for (int j = 0; j < this.poolSize; j++)
        {
            if (!this.pooledGameObjects[j].go.activeSelf)
            {
                this.pooledGameObjects[j].trsf.localPosition = position;
                // Turns the clone so its up axis points along direction, in world space.
                this.pooledGameObjects[j].trsf.up = direction;
                this.pooledGameObjects[j].iPoolable.Enable();
                return this.pooledGameObjects[j].go;
            }
        }

        return null;
    }
}
