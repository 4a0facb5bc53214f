using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Empty behaviour; the menu buttons call MenuFunctions.
/// </summary>
public class MainMenu : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
