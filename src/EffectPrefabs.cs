/*
 * A singleton, created on first use, hands out pooled effect objects and keeps one PrefabPool for
 * each prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectPrefabs : MonoBehaviour
{
    private static EffectPrefabs instance;

    public static EffectPrefabs Instance
    {
        get
        {
            if ( instance == null )
            {
                // If no instance exists yet, a new GameObject is made to host it.
                instance = new GameObject( "EffectPrefabs" ).AddComponent<EffectPrefabs>();
            }

            return instance;
        }
    }

    private Dictionary<GameObject, PrefabPool> pools = new Dictionary<GameObject, PrefabPool>();

    public GameObject this[GameObject prefab]
    {
        get
        {
            // The first request for a prefab creates its pool, so callers need no setup step.
            if ( !Instance.pools.ContainsKey( prefab ) )
            {
                Instance.pools.Add( prefab, new PrefabPool( prefab, 1, true ) );
            }

            return Instance.pools[prefab].GetNext( true );
        }
    }
}
