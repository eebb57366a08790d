/*
 * Drives a ground monster that alternates a one-second forward walk with a random turn, in an
 * endless coroutine started in Start. The sight test is read each frame and inside the walk. When
 * the player is seen, the monster steers toward them at the fast rate and unmutes the doom sound,
 * and it loads the END level within two units. Being lit up by the sky monster counts as being
 * seen.
 */
using UnityEngine;
using System.Collections;

public class Monster : MonoBehaviour {
	/// <summary>
	/// Seeking behaviour:
	/// 1) Wander using terrain info (but always head straight...)
	/// 2) Casts a ray to the player's location.  If there's no obstruction, sets
	/// object to chase the player.
	/// 
	/// </summary>

	[SerializeField]
	private Transform m_raycastTo;
	[SerializeField]
	private Collider m_playerCollider;
	[SerializeField]
	private float m_viewAngle;
	[SerializeField]
	private float m_slowRate;
	[SerializeField]
	private float m_fastRate;
	[SerializeField]
	private AudioSource m_doomSound;

	[SerializeField]
	private float m_turningRate;
	[SerializeField]
	private float m_seeingDistance;
	[SerializeField]
	private float m_seeingDistanceDucking;

	private CharacterController m_cc;
	private bool m_tracking;

	/// <summary>
	/// Seen only if an unobstructed ray reaches the player's collider within the ducking-dependent
	/// distance and the player lies inside the view angle.
	/// </summary>
	private bool CanSeePlayer {
		get {
      if(SkyMonster.LitUp) {
        return true;
      }
			float viewAngle = m_viewAngle;
			RaycastHit r;
      var toPlayer = m_raycastTo.position - transform.position;
			// Player is close and not ducking - they're going to see you!
			if(toPlayer.magnitude < 10f && !Player.Ducking) {
				viewAngle *= 3;
			}

			// The raycast's return value is unused; when nothing is hit, r.collider is null and
			// cannot match the player collider.
			Physics.Raycast(transform.position, m_raycastTo.position - transform.position, out r, Player.Ducking ? m_seeingDistanceDucking : m_seeingDistance);
			bool rayResult = r.collider == m_playerCollider;
			float dot = Vector3.Dot(transform.forward.normalized, toPlayer.normalized);
			// Maps the dot product linearly to a pseudo-angle. Dot 1 (dead ahead) gives 0 and dot
			// 0 gives 90, and Lerp clamps, so anything behind also gives 90. For example, dot 0.5
			// gives 45, which is seen only if viewAngle exceeds 45.
			float angleToPlayer = Mathf.Lerp(90, 0f, dot);
			bool angleResult = angleToPlayer < viewAngle;
			Debug.DrawRay(transform.position, m_raycastTo.position - transform.position);
			return rayResult && angleResult;
		}
	}

	void Start () {
		m_cc = GetComponent<CharacterController> ();
		StartCoroutine (Track ());
	}
	
	/// <summary>
	/// Each yield waits for the inner coroutine to finish, so walking and turning never overlap.
	/// </summary>
	private IEnumerator Track () {
		while(true) {
			yield return StartCoroutine(MoveForward ());
			yield return StartCoroutine(Turn ());
		}
	}

	void Update() {
		bool canSee = CanSeePlayer;
		if(m_doomSound)
			m_doomSound.mute = !canSee;

		if(canSee) {
			// The level ends only when the player is both seen and within 2 units.
			if( (m_raycastTo.position - transform.position).magnitude < 2f) {
				Application.LoadLevel("END");
			}
		}
	}

	//this is the default movement state
	 private IEnumerator MoveForward () {
		float moveDuration = 1f;
		float endTime = Time.time + moveDuration;

		Vector3 lastMoveDir;
		// The walk stops after one second, or as soon as a frame's move left the position
		// unchanged.
		do {
			Vector3 move = Vector3.zero;
			// While airborne, a fixed downward speed of 1 unit per second is added as gravity.
			if(!m_cc.isGrounded) {
				move += Vector3.down;
			}

			if(CanSeePlayer) {
				var toPlayer = Quaternion.LookRotation(m_playerCollider.transform.position - transform.position);
				// Turns toward the player by at most turningRate degrees per second, then walks
				// along the new facing.
				transform.rotation = Quaternion.RotateTowards (transform.rotation, toPlayer, m_turningRate * Time.deltaTime);
				move += transform.forward * m_fastRate;
			} else {
				move += transform.forward * m_slowRate;
			}

			Vector3 last = transform.position;
			
			m_cc.Move (move * Time.deltaTime);
			yield return null;
			if(Time.time >= endTime)
				break;

			lastMoveDir = transform.position - last;
		} while(lastMoveDir.magnitude > 0);

	}
	 
	 private IEnumerator Turn() {
		// If the player is visible, no turn happens and Track goes straight back to walking, which
		// chases.
		if(!CanSeePlayer) {
			float turnTime = Random.Range(.5f, 1.5f);
			// The target is one unit ahead, shifted up to one unit sideways, so the new heading is
			// at most 45 degrees off.
			Vector3 targetPos = transform.position + transform.forward + Random.Range(-1f, 1f) * transform.right;
			Quaternion targetRot = Quaternion.LookRotation (targetPos - transform.position);
			// Rotates for a random 0.5 to 1.5 seconds; the turning rate caps how far it gets in
			// that time.
			for(float i = 0; i < turnTime; i += Time.deltaTime) {
				transform.rotation = Quaternion.RotateTowards (transform.rotation, targetRot, m_turningRate * Time.deltaTime);
				yield return null;
			}
		}
		
	}

	
	
}
