/*
 * Contract for objects that take damage, can be killed and expose their GameObject.
 */
using UnityEngine;

public interface IKillable {
    void Kill();
    void Damage(float inflicted);
    GameObject GetGameObject();

    
}
