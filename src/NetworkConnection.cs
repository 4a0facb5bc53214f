using UnityEngine;

/// <summary>
/// Network link of the GameController; no networking is built, so it holds nothing.
/// </summary>
public class NetworkConnection : MonoBehaviour {
}
