/*
 * Base combat unit. While sight is enabled, it scans a capsule around itself, or a box in front of
 * it, for colliders on the chosen layers at every sightInterval. It picks the nearest ITargetable
 * with a different owner within sightWidth and registers itself with that unit through
 * SetTargetedBy. Health starts at 100, and Damage calls Kill at zero or below. Kill deactivates
 * the object, and OnEnable resets its state when it is reused. Start fetches the GameUnit and
 * collider before sight begins, and subclasses override Update to act on attackTarget and
 * targetedBy.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(GameUnit))]
public class Soldier : MonoBehaviour, IKillable, IHealable, ITargetable {
    /// <summary>
    /// Size of the overlap buffer; a scan records no more than 100 hits.
    /// </summary>
    private const int SEEN_BUFFER_SIZE = 100;
    private const float MAX_HEALTH = 100f;
    [SerializeField] private GameObject deathEffect;
    [SerializeField] protected float sightWidth, sightHeight;

    [SerializeField] protected float sightInterval, breakoffDistance;
    [SerializeField] protected GameObject attackTarget;
    [SerializeField] private Collider[] Seen = new Collider[SEEN_BUFFER_SIZE];
    protected ITargetable targetedBy;
    [SerializeField] protected int owner;
    [SerializeField] private LayerMask layers;
    /// <summary>
    /// Guards StartSight so that only one scan loop runs; the loop ends once this flag is false.
    /// </summary>
    protected bool sightEnabled;
    
    protected CapsuleCollider col;
    protected float health = MAX_HEALTH;
    protected GameUnit gUnit;
    public int Owner {
        get {
            return owner;
        }
        set {
            owner = value;
        }
    }

    void Start() {
        gUnit = GetComponent<GameUnit>();
        col = GetComponent<CapsuleCollider>();
        col.isTrigger = true;
        StartSight(sightInterval);
    }

    /// <summary>
    /// Pooled objects are reused, so health, target and sight state are reset each time the object
    /// is enabled.
    /// </summary>
    void OnEnable() {
        health = MAX_HEALTH;
        sightEnabled = false;
        Seen = new Collider[SEEN_BUFFER_SIZE];
        targetedBy = null;
        attackTarget = null;
    }
    protected virtual void Update() {}
    protected void StartSight(float intervalTime) {
        if(!sightEnabled) {
            sightEnabled = true;
            StartCoroutine(StartSightRoutine(intervalTime));
        }

    }

    IEnumerator StartSightRoutine(float intervalTime) {
        while(sightEnabled) {
            // A fresh buffer each pass keeps hits from the previous scan out of FindTarget.
            Seen = new Collider[SEEN_BUFFER_SIZE];
            // Vertical capsule of height sightHeight and radius sightWidth, centred on the
            // soldier.
            Physics.OverlapCapsuleNonAlloc(transform.position + Vector3.up * sightHeight / 2f, transform.position + Vector3.down * sightHeight / 2f, sightWidth, Seen, layers);
            // If the buffer holds nothing, or its first hit is the soldier itself, a box in front
            // is scanned instead. Example: sightWidth 2 puts the box centre 2.83 ahead, and with
            // the 45 degree rotation its rear corner lies 2.83 back, at the soldier.
            if(Seen[0] == null || Seen[0].gameObject == gameObject) {
                Vector3 sqrCenter = transform.position + transform.forward * Mathf.Sqrt(Mathf.Pow(sightWidth, 2f) * 2f);
                Physics.OverlapBoxNonAlloc(sqrCenter, Vector3.one * sightWidth, Seen, Quaternion.Euler(0, 45, 0), layers);
            }
            
            FindTarget(Seen);
            yield return new WaitForSeconds(intervalTime);
        }
    }

    protected void StopSight() {
        StopCoroutine("StartSightRoutine");
        sightEnabled = false;
    }

    void FixedUpdate() {

    }

    void FindTarget(Collider[] Seen) {
        // Searches only while there is no active target; otherwise it just drops a target that is
        // farther away than breakoffDistance.
        if(attackTarget == null || !attackTarget.activeSelf) {
            // Starting from sightWidth means only candidates nearer than sightWidth can be chosen.
            float dist = sightWidth;
            ITargetable closest = null;
            for(int i = 0, count = Seen.Length; i < count; i++) {
                // Overlap results fill the buffer from the start, so the first null marks the end
                // of the hits.
                if(Seen[i] == null) {
                    break;
                }
                if(Seen[i].gameObject == this.gameObject || !Seen[i].gameObject.activeSelf) {
                    continue;
                }
                ITargetable t = Seen[i].GetComponent<ITargetable>();
                // Units with the same owner are skipped, so only opponents are chosen.
                if(t != null && owner != t.GetOwner()) {
                    GameObject tgo = t.GetGameObject();
                    float tDist = Vector3.Distance(transform.position, tgo.transform.position);
                    if(tDist < dist) {
                        if(gameObject.name == "UnitTest") Debug.Log(tgo.name);
                        closest = t; 
                        dist = tDist;
                    }
                }
            }
            if(gameObject.name == "UnitTest") Debug.Log(closest);
            if(closest != null) {
                // The chosen unit learns who targets it, so it can fight back.
                closest.SetTargetedBy(this);
                attackTarget = closest.GetGameObject();
            }
        } else {
            if(Vector3.Distance(transform.position, attackTarget.transform.position) > breakoffDistance) {
                attackTarget = null;
            }
        }
    }

    public void Kill() {
        GameObject gm = Object.Instantiate(EffectPrefabs.Instance[deathEffect]);
        gm.transform.position = transform.position;
        gm.GetComponent<EventParticles>().Play();
        // The object is deactivated instead of destroyed, so it can be reused; OnEnable restores
        // its state.
        gameObject.SetActive(false);
        targetedBy = null;
        attackTarget = null;
        StopAllCoroutines();
    }

    public void Damage(float inflicted){
        // Example: starting at 100 health and taking 1 damage per hit, the hundredth hit kills.
        health -= inflicted;
        if(health <= 0f) {
            Kill();
        }
    }

    public void Heal(float amount) {
        health += amount;
        // Clamped at the maximum, so 95 plus 10 gives 100.
        if(health > MAX_HEALTH) {
            health = MAX_HEALTH;
        }
    }

    public float GetColliderWidth() {
        // Attackers use this value to stop short of this unit's capsule.
        return col.radius;
    }

    public GameObject GetGameObject(){
        return this.gameObject;
    }

    public GameObject GetCurrentTarget() {
        return null;
    }

    public int GetOponents() {
        return 0;
    }

    public void SetTargetedBy<T>(T by)  where T : ITargetable {
        targetedBy = by;
    }

    public int GetOwner(){
        return owner;
    }
}
