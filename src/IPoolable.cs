/*
 * Contract for pooled objects that report whether they are alive and can be reset.
 */
using UnityEngine;

public interface IPoolable {
    bool Alive { get; }
    void Reset();
}
