/*
 * Spawns units for the owning player from a prefab pool. Start places startSpawn units around the
 * rally point at once and reads owner for each of them. Unless spawnOnce is set, a coroutine then
 * produces one unit per spawnDelay. Each new unit is tweened from spawnPoint toward endPoint and
 * handed to its nav agent to walk to the rally point. Only after that is its GameUnit enabled and
 * assigned to the player.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class UnitController : MonoBehaviour {
    [SerializeField] private float spawnDelay;
    [SerializeField] public Transform spawnPoint;
    [SerializeField] public Transform endPoint;
    [SerializeField] private GameObject prefab;
    [SerializeField] protected Player owner;
    private Color color;
    [SerializeField] public int unitPool;
    [SerializeField] public Transform rallyPoint;
    [SerializeField] private int startSpawn;
    private PrefabPool prefabPool;
    public bool spawnOnce;
    public Player Owner {
        set {
            owner = value;
        }
    }
    
    public Color Color {
        set {
            color = value;
        }
    }
    protected virtual void Start() {
        prefabPool = new PrefabPool(prefab, unitPool, false);
        // Start-up units are enabled at once at the rally point and skip the walk-in used for
        // later spawns.
        for(int i = 0; i < startSpawn; i++) {
            GameObject go = prefabPool.GetNext(true);
            go.SetActive(true);
            GameUnit unit = go.GetComponent<GameUnit>();
            NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
            AssignColor[] colorAssigners = go.GetComponents<AssignColor>();
            for(int j = 0; j < colorAssigners.Length; j++) {
                // The colour components and the soldier's Owner both take the player index, which
                // Soldier uses to tell opponents apart.
                colorAssigners[j].Assign(owner.PlayerIndex);
            }
            go.GetComponent<FootSoldier>().Owner = owner.PlayerIndex;
            // insideUnitSphere with y zeroed gives a flat offset of up to 1 unit, so units don't
            // stack on one point.
            Vector3 random = Random.insideUnitSphere;
            random.y = 0f;
            go.transform.position = rallyPoint.position + random * 1f;
            unit.enabled = true;
            agent.enabled = true;
            owner.AssignUnit(unit);
        }
        if(!spawnOnce) {
            StartCoroutine(SpawnUnit());
        }
        
    }
    protected virtual void Update() {

    }
    IEnumerator SpawnUnit() {
        // A spawnDelay of zero or less ends the loop at once, so no units are spawned after Start.
        while(spawnDelay > 0) {
            // Checks again every spawnDelay seconds until the pool has a unit free.
            while(prefabPool.IsDepleted) {
                yield return new WaitForSeconds(spawnDelay);
            }
            // With no owner, no unit is produced, but the delay below still runs.
            if(owner != null) { 
                GameObject go = prefabPool.GetNext(true);
                go.SetActive(true);
                Vector3 random = Random.insideUnitSphere;
                random.y = 0f;
                go.transform.position = spawnPoint.position + random * 1f;
                GameUnit unit = go.GetComponent<GameUnit>();
                // GameUnit and the nav agent stay off so that only the tween moves the unit.
                unit.enabled = false;
                NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
                agent.enabled = false;
                AssignColor[] colorAssigners = go.GetComponents<AssignColor>();
                for(int j = 0; j < colorAssigners.Length; j++) {
                    colorAssigners[j].Assign(owner.PlayerIndex);
                }
                random = Random.insideUnitSphere;
                random.y = 0f;
                go.GetComponent<FootSoldier>().Owner = owner.PlayerIndex;

                // Tweens to a point up to 3 units around endPoint over 1.3 seconds; the frame loop
                // below waits out the same time.
                go.transform.DOMove(endPoint.position + random * 3f, 1.3f).SetEase(Ease.InQuad);
                float duration = 1.3f;
                while(duration > 0) {
                    duration -= Time.deltaTime;
                    yield return null;
                }
                // A squash punch plays on landing, then the agent takes over the walk to the rally
                // point.
                go.transform.DOPunchScale(new Vector3(0.3f, -0.3f, 0.3f), 0.5f, 10, 1.3f);
                agent.enabled = true;
                agent.SetDestination(rallyPoint.position);

                duration = 2;
                // Waits at least 2 seconds and until the unit is within 1 unit of the end of its path
                // to the rally point, or is killed.
                while(go.activeSelf && (Vector3.Distance(agent.transform.position, agent.pathEndPosition) > 1f || duration > 0)) {
                    duration -= Time.deltaTime;
                    yield return null;
                }
                // Only now does the unit come under the player's control.
                unit.enabled = true;
                owner.AssignUnit(unit);
            }
            yield return new WaitForSeconds(spawnDelay);
        }

    }
    
}
