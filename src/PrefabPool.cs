/*
 * Pools instances of one prefab on top of ObjectPool. Each instance is wrapped in a
 * PrefabPoolWrapper, starts inactive, and uses the GameObject's active flag as Alive. GetNext
 * takes a wrapper from GetObject. By default it then reactivates the wrapper and sends OnEnable
 * before returning the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : ObjectPool<PrefabPoolWrapper> {
    private GameObject prefab;

    public PrefabPool() {
        
    }

    public PrefabPool(GameObject prefab, int amount, bool flexible) {
        this.flexible = flexible;
        this.prefab = prefab;

        // The list is created before GeneratePool(amount) because CreateObject adds each new
        // wrapper to it.
        objects = new List<PrefabPoolWrapper>();
        GeneratePool(amount);
    }

    public GameObject GetNext(bool autoStart = true) {
        PrefabPoolWrapper poolObject = GetObject();

        if (autoStart) {
            poolObject.Reset();
        }

        return poolObject.gameObject;
    }

    protected override PrefabPoolWrapper CreateObject() {
        GameObject go = GameObject.Instantiate(prefab);
        PrefabPoolWrapper wrapper = new PrefabPoolWrapper(go);

        objects.Add(wrapper);
        return wrapper;
    }
}

public class PrefabPoolWrapper : IPoolable {
    GameObject go;

    public PrefabPoolWrapper() {

    }

    public PrefabPoolWrapper(GameObject spawned) {
        spawned.SetActive(false);
        go = spawned;
    }

    public GameObject gameObject {
        get { return go; }
    }

    public bool Alive {
        get { return go.activeSelf; }
        set { go.SetActive(value); }
    }

    public void Reset () {
        go.SetActive(true);
        go.SendMessage("OnEnable", null, SendMessageOptions.DontRequireReceiver);
    }
}
