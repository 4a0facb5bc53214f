/*
 * Contract for targetable units that report their owner, collider width and GameObject.
 */
using UnityEngine;

public interface ITargetable  {
    GameObject GetGameObject();
    GameObject GetCurrentTarget();
    void SetTargetedBy<T>(T by) where T : ITargetable;
    int GetOwner();
    float GetColliderWidth();
}
