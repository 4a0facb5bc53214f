/*
 * Reads one player's input each frame to steer its own GameUnit and to aim a horn that directs its
 * follower units. Directing followers spends lung capacity. Movement and horn axes come from input
 * names suffixed with playerIndex, and player 0 aims with the mouse instead. Blowing can only
 * start from a full lung. It then drains lung capacity each second until the button is released or
 * the lung is empty, and idle frames refill it. Every change is reported through
 * LungCapacityChangedEvent as a 0–1 fraction. Health is reported the same way through
 * HealthChangedEvent. Kill drops the horn and raises PlayerDeathEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour, IKillable, IHealable, ITargetable {
    [SerializeField]
    private GameUnit unit;
    [SerializeField]
    private float maxLungCapacity = 10;
    private float currentLungCapacity;
    [SerializeField]
    private float lungRestorationPerSecond = 2f;
    [SerializeField]
    private float lungDrainPerSecond = 2f;
    [SerializeField]
    private List<GameUnit> units;
    [SerializeField]
    private CarnyxSounds sounds;
    [SerializeField]
    private Transform carnyx;
    public Color playerColor;
    private float currentHealth;
    /// <summary>
    /// The empty handlers let these events be invoked without null checks, and listeners subscribe
    /// with +=.
    /// </summary>
    public System.Action<float> LungCapacityChangedEvent = (a) => { };
    public System.Action<float> HealthChangedEvent = (a) => { };
    public System.Action<Player> PlayerDeathEvent = (a) => { };
    private ITargetable targetedBy;

    private int playerIndex;

    public int PlayerIndex {
        get { return playerIndex; }
        set { playerIndex = value; }
    }

    [SerializeField]
    private ParticleSystem soundParticles;

    [SerializeField]
    private float maxHealth = 10f;

    // Use this for initialization
    void Start () {
        currentLungCapacity = maxLungCapacity;
        // HealthChangedEvent is not raised here, so a health bar keeps its initial fill until the
        // first heal or damage.
        currentHealth = maxHealth;
    }

    [SerializeField]
    private AudioClip[] deathSounds;
    [SerializeField]
    private AudioSource source;

    // Update is called once per frame
    void Update() {
        // Axis names end in the index (Horizontal0, Horizontal1 and so on), so each player needs
        // its own input axes.
        unit.Direction = new Vector3(Input.GetAxis("Horizontal" + playerIndex), 0, Input.GetAxis("Vertical" + playerIndex));

        Vector3 hornDirection = new Vector3(Input.GetAxis("HornX" + playerIndex), 0, Input.GetAxis("HornY" + playerIndex));
        // The mouse ray hits a horizontal plane through the player, which gives a flat unit vector
        // that replaces the horn axes.
        if (playerIndex == 0) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Plane plane = new Plane(Vector3.up, transform.position);
            float distance = 0;

            if (plane.Raycast(ray, out distance)) {
                hornDirection = ray.GetPoint(distance) - transform.position;
                hornDirection.y = 0;
                hornDirection.Normalize();
            }
        }

        if (hornDirection != Vector3.zero) {
            carnyx.transform.forward = hornDirection;
        } else {
            // With no aim, the horn returns to its parent's orientation.
            carnyx.transform.localEulerAngles = Vector3.zero;
        }

        if (Input.GetButton("Pull" + PlayerIndex) || Input.GetButton("Push" + PlayerIndex)) {
            if (!sounds.Playing) {
                // Starting needs a full lung and costs a one-off half second of drain, which is 1
                // with the default drain of 2.
                if (currentLungCapacity >= maxLungCapacity) {
                    currentLungCapacity -= lungDrainPerSecond * 0.5f;
                    LungCapacityChangedEvent(currentLungCapacity / maxLungCapacity);
                    sounds.StartPlaying();
                    soundParticles.Play();
                }
            }
        }
        if (sounds.Playing) {
            // && binds tighter than ||, so the horn stops when neither button is held or when the
            // lung is empty. Stopping charges the same one-off cost.
            if (!Input.GetButton("Pull" + PlayerIndex) && !Input.GetButton("Push" + PlayerIndex) || currentLungCapacity <= 0) {
                currentLungCapacity -= lungDrainPerSecond * 0.5f;
                LungCapacityChangedEvent(currentLungCapacity / maxLungCapacity);
                sounds.StopPlaying();
                soundParticles.Stop();
            }
        }

        if (Input.GetButton("Push" + PlayerIndex)) {
            // While blowing, the lung drains per second and units in the cone follow the horn.
            // Otherwise the lung refills and every unit stops.
            if (currentLungCapacity >= maxLungCapacity || sounds.Playing) {
                currentLungCapacity -= Time.deltaTime * lungDrainPerSecond;
                LoopUnits(hornDirection, hornDirection, false);
                LungCapacityChangedEvent(currentLungCapacity / maxLungCapacity);
                unit.commandOrdersGiven = true;
            } else {
                currentLungCapacity += Time.deltaTime * lungRestorationPerSecond;
                LoopUnits(Vector3.zero, Vector3.zero, true);
                LungCapacityChangedEvent(currentLungCapacity / maxLungCapacity);
            }
        } else if (Input.GetButton("Pull" + PlayerIndex)) {
            if (currentLungCapacity >= maxLungCapacity || sounds.Playing) {
                currentLungCapacity -= Time.deltaTime * lungDrainPerSecond;
                // Pull sends units opposite to the aim, which is back toward the player for units
                // in the cone.
                LoopUnits(hornDirection, -hornDirection, false);
                LungCapacityChangedEvent(currentLungCapacity / maxLungCapacity);
                unit.commandOrdersGiven = true;
            } else {
                currentLungCapacity += Time.deltaTime * lungRestorationPerSecond;
                LoopUnits(Vector3.zero, Vector3.zero, true);
                LungCapacityChangedEvent(currentLungCapacity / maxLungCapacity);
            }
        } else {
            currentLungCapacity += Time.deltaTime * lungRestorationPerSecond;
            LoopUnits(Vector3.zero, Vector3.zero, true);
            LungCapacityChangedEvent(currentLungCapacity / maxLungCapacity);
        }
        // The clamp keeps the stored value within 0–maxLungCapacity, and refill stops at full, the
        // level a new blow needs.
        currentLungCapacity = Mathf.Clamp(currentLungCapacity, 0, maxLungCapacity);
    }

    /// <summary>
    /// Add a unit to the telepathic following list
    /// </summary>
    public void AssignUnit(GameUnit unit) {
        units.Add(unit);
    }

    void LoopUnits(Vector3 hornDirection, Vector3 walkDirection, bool forceDisable = false) {
        // Walks backwards so that RemoveAt does not skip a unit. Inactive units are dropped from
        // the list here.
        for (int i = units.Count - 1; i >= 0; i--) {
            if(!units[i].gameObject.activeSelf) {
                units.RemoveAt(i);
                continue;
            }

            Vector3 diff = units[i].transform.position - transform.position;
            float dist = Mathf.Abs(diff.magnitude);
            float dot = Vector3.Dot(hornDirection, diff.normalized);
            // Aiming straight at a unit 4 away gives 1 − 0.2 = 0.8, which passes 0.7. The same
            // unit at 7 away scores 0.65 and stops. No unit 6 or more away can pass.
            float distDisadvantage = dot - dist * 0.05f;

            // forceDisable or a zero horn direction stops every unit. A unit in the cone is under
            // command for this tick, so its soldier does not chase.
            if (!forceDisable && distDisadvantage > 0.7f) {
                units[i].Direction = walkDirection.normalized;
                units[i].commandOrdersGiven = true;
            } else{
                units[i].Direction = Vector3.zero;
            }
        }
    }

    #region ITargetable
    public GameObject GetGameObject() {
        return gameObject;
    }

    public void SetTargetedBy<T>(T by) where T : ITargetable {
        targetedBy = by;
    }

    public int GetOwner() {
        return playerIndex;
    }

    public float GetColliderWidth() {
        return 0.1f;
    }
    #endregion

    public void Heal(float amount) {
        currentHealth += amount;
        // The result is capped at maxHealth before reporting, so 8 + 5 with a maximum of 10
        // reports 1.
        if (currentHealth > maxHealth)
            currentHealth = maxHealth;
        HealthChangedEvent(currentHealth / maxHealth);
    }

    public void Damage(float inflicted) {
        // Once health is negative, further damage is ignored. Exactly zero still takes hits, and
        // only going below zero calls Kill.
        if (currentHealth < 0)
            return;

        currentHealth -= inflicted;
        HealthChangedEvent(currentHealth / maxHealth);

        if (currentHealth < 0)
            Kill();
    }

    public void Kill() {
        // Each death varies the pitch by up to 10% either way and picks a random clip.
        source.pitch = Random.Range(0.9f, 1.1f);
        source.PlayOneShot(deathSounds[Random.Range(0, deathSounds.Length)]);

        gameObject.SetActive(false);
        // drop carnyx
        carnyx.parent = null;
        // A non-kinematic body with gravity lets physics drop the horn once it has no parent.
        carnyx.GetComponent<Rigidbody>().isKinematic = false;
        carnyx.GetComponent<Rigidbody>().useGravity = true;

        // GameController listens here to remove the player and decide the winner.
        PlayerDeathEvent(this);
    }

    public GameObject GetCurrentTarget() {
        return null;
    }
}
