/*
 * Colors this object once at start using its player index.
 */
using UnityEngine;

public class ColorDisplayBuilding : MonoBehaviour
{
    public int playerIndex;

    private void Start()
    {
        GetComponent<AssignColor>().Assign( playerIndex );
    }
}
