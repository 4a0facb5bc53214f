/*
 * Melee soldier behaviour built on the base sight and targeting. Each frame it either fights its
 * current target or, when idle, takes whoever is attacking it as its target. Far targets are
 * reached by asking the movement unit for a leap. Near targets are walked to, and then a timed
 * melee loop deals damage and plays animation, sound and a hit effect. None of this runs while the
 * unit's commandOrdersGiven flag is set, and sight scanning pauses while a target is held.
 */
using System.Collections;
using UnityEngine;

public class FootSoldier : Soldier {
    private const int MIN_PAUZE_BETWEEN_LEAPS = 2;
    /// <summary>
    /// Distance at which swings start and continue, and also how far short of the target a leap
    /// lands.
    /// </summary>
    private const float MELEE_RANGE = 1.4f;
    /// <summary>
    /// Cached damage receiver, fetched again only when the target GameObject changes, so
    /// GetComponent is not called on every swing.
    /// </summary>
    private IKillable lastKillable;
    private bool leapStarted;
    /// <summary>
    /// Handle of the running melee loop; null means none is running, which lets MeleeAttack start
    /// at most one loop.
    /// </summary>
    private Coroutine meleeRoutine;
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject swordHitEffect;
    [SerializeField] private AudioClip[] swordHitSounds;
    [SerializeField] private AudioClip[] deathEffects;
    [SerializeField] private AudioSource source;

    /// <summary>
    /// Targets farther away than this are leapt at instead of walked to.
    /// </summary>
    [SerializeField] private float minumumJumpDist = 3f;
    /// <summary>
    /// Set while fighting; once fighting stops, Update uses it to set the destination to the
    /// current position a single time, so the unit halts where it stands.
    /// </summary>
    private bool dirty;
    [SerializeField] private float hitDamage = 1f;
    [SerializeField] private float attackSpeed = 1f;

    protected override void Update() {
        if(attackTarget != null && !gUnit.commandOrdersGiven) {
            dirty = true;
            // A deactivated target is dropped, and returning here skips the sight toggling below
            // for this frame.
            if(!attackTarget.activeSelf) {
                attackTarget = null;
                return;
            }
            // An active attacker takes priority over the chosen target and is always fought in
            // melee, never leapt at.
            if(targetedBy != null && targetedBy.GetGameObject().activeSelf) {
                GameObject t = targetedBy.GetGameObject();
                if(!t.activeSelf) {
                    targetedBy = null;
                } else {
                    attackTarget = t;
                }
                MeleeAttack();
            } else {
                // Example: with minumumJumpDist 3, a target 5 away triggers a leap and a target 2
                // away a walk-in melee.
                if(Vector3.Distance(transform.position, attackTarget.transform.position) > minumumJumpDist) {
                    LeapAttack();
                } else {
                    MeleeAttack();
                }
            }    
            LookAtTargeted();
        } else {
            // When idle, the attacker becomes the target, so combat resumes on the next frame.
            if(targetedBy != null) {
                if(!targetedBy.GetGameObject().activeSelf) {
                    targetedBy = null;
                } else {
                    attackTarget = targetedBy.GetGameObject();
                }
            }
                
            if(dirty) {
                gUnit.Destination = transform.position;
                dirty = false;
            }
        }
        if(gameObject.activeSelf) {
            // Scanning stops while a target is held and starts again once there is none.
            if(sightEnabled && attackTarget != null) {
                StopSight();
            } else if (!sightEnabled && attackTarget == null){
                StartSight(sightInterval);
            }
        }
        
    }

    void LookAtTargeted() {
        if(attackTarget != null) {
            Vector3 lookTo = attackTarget.transform.position - transform.position;
            // A slerp factor of 0.9 turns through 90% of the remaining angle each frame instead of
            // snapping.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookTo.normalized, Vector3.up), 0.9f);
        }
        
    }

    void MeleeAttack() {
        Vector3 dir = (attackTarget.transform.position - transform.position);
        // Out of range, the soldier walks toward the target and stops short by the attacker's
        // collider radius, or at the target itself when no active attacker exists. Example: a
        // target 5 away with radius 0.5 gives a destination 4.5 along the line.
        if(dir.magnitude > MELEE_RANGE) {
            float rad = 0f;
            if(targetedBy != null && targetedBy.GetGameObject().activeSelf) {
                rad = targetedBy.GetColliderWidth();
            }
            gUnit.Destination = attackTarget.transform.position - dir.normalized * rad;
        } else {
            if(meleeRoutine == null) {
                meleeRoutine = StartCoroutine(MeleeRoutine(attackSpeed));
            }
        }
        
    }

    IEnumerator MeleeRoutine(float breakTime) {
        // Deals one hit per breakTime seconds while the target exists and stays within
        // MELEE_RANGE.
        while(attackTarget && (attackTarget.transform.position - this.transform.position).magnitude <= MELEE_RANGE) {
            if(lastKillable == null || lastKillable.GetGameObject() != attackTarget) {
                lastKillable = attackTarget.GetComponent<IKillable>();
            }
            lastKillable.Damage(hitDamage);  

            animator.SetTrigger("Attack");
            // Pitch varies from 0.9 to 1.1 on each hit, so repeated swings differ.
            source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            source.PlayOneShot(swordHitSounds[UnityEngine.Random.Range(0, swordHitSounds.Length)]);
            // About one swing in ten also plays a random clip from deathEffects.
            if(UnityEngine.Random.value < 0.1f) {
                source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                source.PlayOneShot(deathEffects[UnityEngine.Random.Range(0, deathEffects.Length)]);
            }
            GameObject effectInstance = EffectPrefabs.Instance[swordHitEffect];
            // The hit effect is placed one unit in front of the soldier.
            effectInstance.transform.position = transform.position + transform.forward;
            effectInstance.GetComponent<EventParticles>().Play();
            yield return new WaitForSeconds(breakTime);
        }
        // Clearing the handle lets MeleeAttack start a new loop once the target is back in range.
        meleeRoutine = null;
    }

    void CancelMelee() {
        StopCoroutine(meleeRoutine);
        meleeRoutine = null;
    }

    void LeapAttack() {
        Vector3 dir = (attackTarget.transform.position - transform.position);
        // Requests a single jump and aims it MELEE_RANGE short of the target. Example: a target 10
        // away gives a destination 8.6 along the line.
        gUnit.singleJumpInit = true;
        gUnit.Destination = attackTarget.transform.position - dir.normalized * MELEE_RANGE;
    }
}
