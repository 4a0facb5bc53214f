/*
 * Keeps a health bar beneath its player: Start subscribes to HealthChangedEvent, whose 0–1
 * fraction becomes the fill, and Update follows the player's screen position 40 pixels lower.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthDisplay : MonoBehaviour
{
    [SerializeField]
    private Image bar;
    [SerializeField]
    private Player player;

    public Player Player
    {
        set { player = value; }
    }

    // Use this for initialization
    void Start () {
        player.HealthChangedEvent += HealthChanged;
    }

    private void HealthChanged(float obj) {
        bar.fillAmount = obj;
    }

    // Update is called once per frame
    void Update ()
    {
        transform.position = Camera.main.WorldToScreenPoint(player.transform.position) + Vector3.up * -40;
    }
}
