/*
 * Applies one material, picked by index, to every listed renderer.
 */
using UnityEngine;

public class AssignColor : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer[] renderers;

    [SerializeField]
    private Material[] materials;

    public void Assign( int color )
    {
        for ( int i = 0; i < renderers.Length; i++ )
        {
            // Assigning sharedMaterial avoids creating a per-renderer material instance.
            renderers[i].sharedMaterial = materials[color];
        }
    }
}
