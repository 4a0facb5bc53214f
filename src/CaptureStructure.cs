using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Each pulse counts the characters in range per player, then moves ownership (0 to 100) toward
/// whoever leads by enough.
/// </summary>
public class CaptureStructure : MonoBehaviour
{
	[SerializeField]
	private LayerMask layers;

	[SerializeField]
	private float updatePulseTime = 2;

	[SerializeField]
	private float captureDetectionRadius = 2;

	[SerializeField]
	private float captureDetectionHeight = 1;

	private int owner = -1;
	private float ownership;
	private bool fullOwnership;

	private int neutralOwner = -1;

	[SerializeField, Range( 0, 100 )]
	private float visualOwnership;

	[SerializeField]
	private AnimationCurve GraphicsUpdateCurve = new AnimationCurve();

	private Color ownershipColor = new Color( 1, 1, 1 );
	[SerializeField]
	private Color visualColor = new Color( 1, 1, 1 );

	private const int DETECTOIN_BUFFER_SIZE = 300;

	/// <summary>
	/// Keys 0 to 8 are the only player indices. Both loops read keys 0 to Count-1, and GetOwner
	/// must return one of these keys, or the += below throws.
	/// </summary>
	private Dictionary<int, float> PlayerInfluence = new Dictionary<int, float>()
	{
		{ 0, 0 }, { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 }, { 5, 0 }, { 6, 0 }, { 7, 0 }, { 8, 0 }
	};

	private Coroutine PulseCheck;

	private const bool AUTO_GENERATE_PLAYERS = false;
	private const bool DISTANCE_MODIFIER = false;
	private const bool UNCAPPED_GROW_BACK = true;

	private const int OVERTAKE_THRESHHOLD = 4;
	private const int OVERTAKE_SPEED = 10;

	public float VisualOwnership
	{
		get { return this.visualOwnership; }
	}

	public Color VisualColor
	{
		get { return this.visualColor; }
	}

	public bool FullOwnership
	{
		get { return this.fullOwnership; }
	}

	public int Owner
	{
		get { return this.owner; }
	}

	protected virtual void Start()
	{
		if ( PulseCheck == null )
		{
			PulseCheck = StartCoroutine( PulseRoutine() );
		}
	}

	private IEnumerator PulseRoutine()
	{
		while ( gameObject.activeSelf )
		{
			UpdatePoints();
			// Each tween lasts about one second of frame time, so a pulse time under one second
			// runs two tweens over the same fields.
			StartCoroutine( UpdateVisuals() );

			yield return new WaitForSeconds( updatePulseTime );
		}
	}

	private void UpdatePoints()
	{
		int playerCount = PlayerInfluence.Count;

		// Restore all influence to 0
		for ( int i = 0; i < playerCount; i++ )
		{
			PlayerInfluence[i] = 0;
		}

		// Only the first 300 overlapping colliders are counted. Any beyond that are ignored.
		Collider[] detectedColliders = new Collider[DETECTOIN_BUFFER_SIZE];

		// Vertical capsule centred on the structure. Its segment spans captureDetectionHeight, and
		// the radius extends past both ends.
		int numDetections = Physics.OverlapCapsuleNonAlloc(
			transform.position + ( Vector3.up * captureDetectionHeight ) / 2,
			transform.position + ( Vector3.down * captureDetectionHeight ) / 2,
			captureDetectionRadius, detectedColliders, layers );

		// Detect who is in range
		for ( int i = 0; i < numDetections; i++ )
		{
			// Skip all following null collisions
			if ( detectedColliders[i] == null )
			{
				break;
			}

			// Skip anything that isnt a character
			ITargetable target = detectedColliders[i].GetComponent<ITargetable>();

			if ( target == null )
			{
				continue;
			}

			// Assign a starting value
			float dist = 1;

			int targetOwner = target.GetOwner();

			// Add to character's respective influence
			PlayerInfluence[targetOwner] += dist;
		}

		// Evaluate influence on player basis
		//------------------------------------------------------//
		float highestInfluence = 0;
		float secondHighestInfluence = 0;

		int potentialOwner = -1;

		// Find the player with the highest influence, and the runner-up
		for ( int i = 0; i < playerCount; i++ )
		{
			float curInfluence = PlayerInfluence[i];

			if ( curInfluence > highestInfluence )
			{
				secondHighestInfluence = highestInfluence;
				highestInfluence = curInfluence;

				potentialOwner = PlayerInfluence.Keys.ElementAt( i );
			}
			else if ( curInfluence > secondHighestInfluence )
			{
				secondHighestInfluence = curInfluence;
			}
		}

		// Determine who gets control of the statue

		bool overtaking = highestInfluence - secondHighestInfluence > OVERTAKE_THRESHHOLD;

		// A lead of 4 or less changes nothing. Example: influences 7 and 2 give a lead of 5 and
		// adjust 1, so the step is 11 per pulse.
		float adjust = overtaking ? ( highestInfluence - secondHighestInfluence - OVERTAKE_THRESHHOLD ) : 0;

		if ( owner != -1 )
		{
			if ( overtaking )
			{
				if ( owner != potentialOwner && ownership > 0 )
				{
					ownership -= OVERTAKE_SPEED + adjust;
				}
				else if ( owner != potentialOwner && ownership <= 0 )
				{
					ownership = 0;
					fullOwnership = false;

					owner = neutralOwner = -1;
				}
				else if ( ownership < 100 )
				{
					ownership += OVERTAKE_SPEED + adjust;

					if ( ownership > 100 )
					{
						ownership = 100;
					}
				}
			}

			// If we are the owner or there is nobody around
			// the ownership grows back
			if ( owner == potentialOwner || potentialOwner == -1 )
			{
				ownership += OVERTAKE_SPEED;

				if ( ownership > 100 )
				{
					ownership = 100;
				}
			}
		}
		else
		{
			// Unowned: neutralOwner is the player building progress toward capture, and a rival
			// drains that progress first.
			if ( potentialOwner == -1 )
			{
				if ( ownership > 0 )
				{
					ownership -= OVERTAKE_SPEED + adjust;

					if ( ownership <= 0 )
					{
						// Reset neutralOwner so anybody can claim this statue
						// Not doing this will result in a situation where the owner is gone, two people are
						// fighting over the neutral status which causes the statue to continuously flip-flop
						neutralOwner = potentialOwner;
						ownership = 0;
					}
				}
			}
			else if ( potentialOwner == neutralOwner )
			{
				ownership += OVERTAKE_SPEED + adjust;

				// Capture needs ownership to pass 100, not just reach it. Steps of 10 from 0 sit
				// at 100 and take one more pulse.
				if ( ownership > 100 )
				{
					ownership = 100;
					owner = potentialOwner;
				}
			}
			else  // This statue is neutral and there are enemies on this statue
			{
				if ( neutralOwner == -1 )
				{
					neutralOwner = potentialOwner;
				}

				if ( ownership > 0 )
				{
					ownership -= OVERTAKE_SPEED + adjust;

					if ( ownership <= 0 )
					{
						// The contesting player takes over the neutral status
						neutralOwner = potentialOwner;
						ownership = 0;
					}
				}
			}
		}

		ownership = Mathf.Clamp( ownership, 0, 100 );

		if ( owner == -1 )
		{
			// Material slot 2 is shown while nobody owns the structure.
			GetComponent<AssignColor>().Assign( 2 );
		}
		else
		{
			GetComponent<AssignColor>().Assign( owner );
		}

		// fullOwnership is reached at 100 with an owner and stays set. Only losing the owner clears it.
		if ( !fullOwnership )
		{
			if ( ownership == 100 && owner != -1 )
			{
				ownershipColor = GameController.Instance.PlayerColors[potentialOwner];
				fullOwnership = true;
			}
			else
			{
				ownershipColor = Color.white;
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere( this.transform.position, captureDetectionRadius );
	}

	/// <summary>
	/// Eases the visuals from their current values toward the latest ownership over about one
	/// second. The value follows the curve, and the colour lerps linearly in t.
	/// </summary>
	private IEnumerator UpdateVisuals()
	{
		Color startColor = visualColor;
		Color endColor = ownershipColor;

		bool updateColor = startColor != endColor;

		float startValue = visualOwnership;

		float t = 0;

		while ( t < 1 )
		{
			t += Time.deltaTime;

			float value = GraphicsUpdateCurve.Evaluate( t );

			visualOwnership = Mathf.Lerp( startValue, ownership, value );

			if ( updateColor )
			{
				visualColor = Color.Lerp( startColor, endColor, t );
			}

			yield return null;
		}
	}
}
