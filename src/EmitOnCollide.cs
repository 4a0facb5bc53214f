/*
 * Spawns a pooled particle effect at each contact point of every collision this object enters,
 * then plays it.
 */
using UnityEngine;

public class EmitOnCollide : MonoBehaviour
{
    [SerializeField]
    private GameObject particleEffect;

    private void OnCollisionEnter( Collision collision )
    {
        for ( int i = 0; i < collision.contacts.Length; i++ )
        {
            GameObject effect = EffectPrefabs.Instance[particleEffect];

            effect.transform.position = collision.contacts[i].point;

            effect.GetComponent<EventParticles>().Play();
        }
    }
}
