/*
 * Emits a caller-chosen number of particles from the assigned system at once.
 */
using UnityEngine;

public class EmitParticles : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem emitter;

	public void Emit(int amount)
    {
        emitter.Emit( amount );
    }
}
