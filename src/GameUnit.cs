/*
 * Moves a NavMeshAgent character on each physics tick, toward either a steering direction or an
 * explicit destination, and handles stepping off edges. FixedUpdate first casts a ray for ground.
 * While the unit is grounded, CheckFallDirection probes one unit ahead. If nothing is below, it
 * disables the agent and tweens the unit over the edge. An airborne unit sinks at a fixed rate. It
 * plays a splash once as it crosses y = 0, and below y = -12 it is deactivated, raising
 * PlayerDeathEvent if it is a player. Destination, singleJumpInit and commandOrdersGiven are
 * one-tick requests that FixedUpdate clears after use.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

public class GameUnit : MonoBehaviour {
    [SerializeField]
    private NavMeshAgent agent;
    [SerializeField]
    private GameObject waterSplash;

    private Vector3 speed = Vector3.zero;
    private Vector3 direction = Vector3.zero;
    private Vector3 lastDirection = Vector3.zero;
    private Vector3 destination;
    private bool agentOverwrite;
    public bool singleJumpInit;
    public bool commandOrdersGiven;

    [SerializeField]
    private float minDifference = 1f;

    public bool isServer = true;

    public delegate void MoveAction(GameObject go, Vector3 to);

    /// <summary>
    /// The empty default lets callers invoke moveAction without a null check.
    /// </summary>
    public MoveAction moveAction = (go, to) => { };

    public Vector3 Destination {
        set{
            // Setting this makes the next grounded tick walk to this point instead of one derived
            // from direction.
            agentOverwrite = true;
            destination = value;
        }
    }

    public Vector3 Direction {
        set {
            direction = value;
            
            // lastDirection keeps the last non-zero input after the stick is released.
            if(value != Vector3.zero)
                lastDirection = value;
                
        }
    }

    private bool onGround = false;
    [SerializeField]
    private Animator animator;

    // Use this for initialization
    void Start () {
        // The agent moves the transform, while FixedUpdate handles rotation by turning toward
        // velocity around the ground normal.
        agent.updateRotation = false;
        agent.updatePosition = true;
	}

    int leapCount = 0;

    void FixedUpdate() {
        // Runs before the onGround check because it is the only place that sets onGround true and
        // re-enables Soldier.
        Vector3 ground = CheckGroundStatus();

        if (onGround) {
            CheckFallDirection();
            if (agent.enabled) {
                if (!agentOverwrite)
                    destination = transform.position + direction * 2f;

                if (!singleJumpInit || leapCount >= 1) {
                    if (Vector3.Distance(transform.position, destination) > minDifference) {
                        animator.SetBool("Walking", true);
                        agent.SetDestination(destination);
                        // When remainingDistance reads infinite, a one-unit step along direction
                        // is requested instead.
                        if (agent.remainingDistance == Mathf.Infinity)
                            agent.SetDestination(transform.position + direction * 1f);


                        if (agent.velocity != Vector3.zero) {
                                Quaternion targetRotation = Quaternion.LookRotation(agent.velocity, ground);

                                // Turns at most 360 degrees per second.
                                transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, 360f * Time.deltaTime);

                            
                        }
                    } else {
                        animator.SetBool("Walking", false);
                        // Braking removes 15 × deltaTime of the velocity each tick (30% at a 0.02
                        // s step) and snaps to zero below magnitude 1.
                        agent.velocity -= agent.velocity * 15f * Time.deltaTime;
                        if (agent.velocity.magnitude < 1)
                            agent.velocity = Vector3.zero;
                    }
                } else {
                    // leapCount is only ever incremented, so a unit leaps at most once while this
                    // component lives; after that it walks to its target.
                    if (leapCount < 1) {
                        agent.SetDestination(destination);
                        LeapToTarget();
                        leapCount++;
                    }
                } 
                // These requests last one tick, so callers must set them again every frame. They
                // are cleared only while the agent is enabled.
                singleJumpInit = agentOverwrite = commandOrdersGiven = false;
            }
        } else {
            // Captured before moving, so the splash fires only on the tick that crosses y = 0.
            bool wasInWater = transform.position.y < 0;
            // Sinks at 10 units per second.
            transform.position -= Vector3.up * 10 * Time.deltaTime;
            if (!wasInWater) {
                if (transform.position.y < 0) {
                    GameObject splash = EffectPrefabs.Instance[waterSplash];
                    splash.transform.position = transform.position;
                    splash.GetComponent<EventParticles>().Play();
                }
            }
            if (transform.position.y < -12f) {
                gameObject.SetActive(false);
                if (GetComponent<Player>() != null) {
                    // A player that falls out raises PlayerDeathEvent here directly rather than
                    // through Kill.
                    GetComponent<Player>().PlayerDeathEvent(GetComponent<Player>());
                }
                
            }
        }
    }

    void LeapToTarget() {
        // The hop lands on the agent's path end, while the facing uses destination.
        Vector3 target = agent.pathEndPosition;
        Vector3 middle = Vector3.Lerp(transform.position, target, 0.5f);
        middle.y += 0.3f;
        Vector3 dif = destination - transform.position;
        transform.rotation = Quaternion.LookRotation(dif.normalized, Vector3.up);
        if (Vector3.Distance(transform.position, target) > 0) {
            // Two 0.15 s tweens form the hop: up to 0.3 above the midpoint, then down after a
            // matching delay, so they run one after the other.
            transform.DOMove(middle, 0.15f)
                .SetEase(Ease.OutQuad)
                .SetRecyclable(true);
            transform.DOMove(target, 0.15f)
                .SetEase(Ease.InQuad)
                .SetDelay(0.15f)
                .SetRecyclable(true);
        }
    }

    Vector3 CheckGroundStatus() {
        RaycastHit hit;

        Debug.DrawLine(transform.position + Vector3.up * 0.1f, transform.position + Vector3.up * 0.1f + Vector3.down * 1f);
        // The ray starts 0.1 above the pivot and reaches 1 down, so ground up to 0.9 below the
        // feet counts.
        if (Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 1f)) {
            // Soldier is re-enabled only on the tick the unit lands.
            if (!onGround) {
                Soldier soldier = GetComponent<Soldier>();
                if(soldier != null) soldier.enabled = true;
            }
            onGround = true;
            return hit.normal;
        } else {
            // A miss leaves onGround unchanged, since only CheckFallDirection sets it false.
            return Vector3.up;
        }
    }

    void CheckFallDirection() {
        RaycastHit hit;

        // Probes from 0.2 up and one unit ahead along direction, 5 deep. No hit means the next
        // step leaves solid ground.
        if (!Physics.Raycast(transform.position + Vector3.up * 0.2f + direction * 1f, Vector3.down, out hit, 5f)) {
            onGround = false;
            agent.enabled = false;

            Soldier soldier = GetComponent<Soldier>();
            if (soldier != null) soldier.enabled = false;

            Vector3 target = transform.position + direction * 1f;
            Vector3 middle = Vector3.Lerp(transform.position, target, 0.5f);
            middle.y += 0.3f;
            transform.DOMove(middle, 0.15f)
                .SetEase(Ease.OutQuad)
                .SetRecyclable(true);
            // The descent takes 0.1 s, shorter than the rise.
            transform.DOMove(target, 0.1f)
                .SetEase(Ease.InQuad)
                .SetDelay(0.15f)
                .SetRecyclable(true);
        }
    }
}
