/*
 * On each particle collision, places a pooled splatter effect at every contact point, faces it
 * along the surface normal, and plays it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BloodParticles : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particleSystem;

    [SerializeField]
    private GameObject splatterPrefab;

    public List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

    void OnParticleCollision( GameObject other )
    {
        // GetCollisionEvents fills the reused list and returns how many entries are valid for this
        // object.
        int numCollisionEvents = particleSystem.GetCollisionEvents( other, collisionEvents );

        for ( int i = 0; i < numCollisionEvents; i++ )
        {
            GameObject splatter = EffectPrefabs.Instance[splatterPrefab];

            splatter.transform.position = collisionEvents[i].intersection;
            splatter.transform.forward = collisionEvents[i].normal;

            splatter.GetComponent<EventParticles>().Play();
        }
    }
}
