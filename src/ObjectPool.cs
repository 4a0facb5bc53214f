using System.Collections.Generic;

/// <summary>
/// Pool of reusable objects. An object that is not Alive is free; a flexible pool grows when every
/// object is in use, a fixed one hands out its first object again.
/// </summary>
public abstract class ObjectPool<T> where T : IPoolable {
    protected bool flexible;
    protected List<T> objects;

    /// <summary>
    /// True when every object is in use and the pool cannot grow.
    /// </summary>
    public bool IsDepleted {
        get { return !flexible && objects.TrueForAll(o => o.Alive); }
    }

    protected void GeneratePool(int amount) {
        for (int i = 0; i < amount; i++) {
            CreateObject();
        }
    }

    protected T GetObject() {
        for (int i = 0; i < objects.Count; i++) {
            if (!objects[i].Alive) {
                return objects[i];
            }
        }
        return flexible ? CreateObject() : objects[0];
    }

    /// <summary>
    /// Makes one object and adds it to objects.
    /// </summary>
    protected abstract T CreateObject();
}
