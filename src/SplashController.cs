/*
 * On any key press, loads the scene that follows the active one in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour {
    
    void Update () {
        if (Input.anyKeyDown) {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }
}
