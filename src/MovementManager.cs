/*
 * Shapes the player's movement. Holding Space eases the camera toward a crouch point, footsteps
 * play by distance walked, and tiredness rises with speed and falls at rest. The CharacterMotor's
 * forward speed is set from crouching, being winded, or how fast forward keys are tapped. A
 * coroutine plays panting clips whose volume and rate follow tiredness. The camera's crouch easing
 * only runs while the player is in control.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(CharacterController))]
public class MovementManager : MonoBehaviour {
	[SerializeField]
	private AudioClip[] m_stepSounds;
	[SerializeField]
	private AudioClip[] m_pantSounds;

	[SerializeField]
	private float m_stepDistance = 0.6f;
	[SerializeField]
	private List<float> m_runTapTimes = new List<float>();
	[SerializeField]
	private float m_tireRate = 0.1f;
	[SerializeField]
	private float m_recoveryRate = 0.1f;
	[SerializeField]
	private float m_penaltyRecoveryRate = 0.05f;
	[SerializeField]
	private float m_tirednessPenaltyThreshold = 1f;
	[SerializeField]
	private float m_maxTiredness = 2f;
	[SerializeField]
	private float m_minPantFreq = .5f;
	[SerializeField]
	private float m_maxPantFreq = 2f;
	[SerializeField]
	private float m_minPantVolume = 0.1f;
	[SerializeField]
	private float m_maxPantVolume = 0.5f;
	// Max time window between taps
	[SerializeField]
	private float m_tapWindow = 1f;
	[SerializeField]
	private float m_crouchSpeed = 1.5f;
	[SerializeField]
	private float m_minWalkSpeed = 3f;
	[SerializeField]
	private float m_maxRunBoost = 6f;
	[SerializeField]
	private float m_maxTapsPerSecond = 6f;
	[SerializeField]
	private Transform m_crouchTransform;
	[SerializeField]
	private Camera m_cam;

	private Vector3 m_lastStepPosition;
	private int m_pantSfxCounter;
	private int m_stepSfxCounter;
	private float m_currentStepDistance;
	private float m_tiredness;
	private CharacterController cc;
	private CharacterMotor cm;
	private Vector3 m_normalCamPosition;

	void Start () {
		cc = GetComponent<CharacterController> ();
		cm = GetComponent<CharacterMotor> ();
		m_lastStepPosition = transform.position;
		m_currentStepDistance = m_stepDistance;
		StartCoroutine(Panting());
		// The camera's local position at Start is taken as the standing height that uncrouching
		// returns to.
		m_normalCamPosition = m_cam.transform.localPosition;
	}

	private bool Winded {
		get;set;
	}
	
	void Update () {
		bool crouched = false;
		if(Player.InControl) {
			Vector3 camPos = m_cam.transform.localPosition;
			if(Input.GetKey(KeyCode.Space)) {
				crouched = true;
				// Each frame moves the camera 10% of the remaining distance, so the ease's speed
				// depends on frame rate.
				camPos += (m_crouchTransform.localPosition - camPos) * 0.1f;
			} else {
				camPos += (m_normalCamPosition - camPos) * 0.1f;
			}
			m_cam.transform.localPosition = camPos;
		}
		if((transform.position - m_lastStepPosition).magnitude > m_currentStepDistance) {
			m_currentStepDistance = m_stepDistance;
			m_stepSfxCounter = (m_stepSfxCounter + Random.Range(1,3)) % m_stepSounds.Length;
			var go = new GameObject("One shot audio");
			var clip = m_stepSounds[m_stepSfxCounter];
			go.transform.position = transform.position;
			var audio = go.AddComponent("AudioSource") as AudioSource;
			audio.clip = clip;
			// A crouched step plays at 0.25 instead of 0.5.
			audio.volume = 0.5f * (crouched ? 0.5f : 1f);
			audio.Play();
			GameObject.Destroy(go, clip.length);

			m_lastStepPosition = transform.position;
		}
		 
		if(cc.velocity.magnitude > 0.1f) {
			// Tiredness grows with speed: at 5 units/s and tire rate 0.1 it rises 0.5 per second,
			// reaching the default max of 2 in 4 seconds.
			m_tiredness += cc.velocity.magnitude * m_tireRate * Time.deltaTime;
		} else {
			// Above the penalty threshold, recovery uses the slower penalty rate; with the
			// defaults, going from 2 down to 1 takes 20 s, then 0.1 per second after that.
			m_tiredness -= (m_tiredness > m_tirednessPenaltyThreshold ? m_penaltyRecoveryRate : m_recoveryRate) * Time.deltaTime;
		}

		// Winded is set only when tiredness exceeds the max, before the clamp below, and is
		// cleared only when it drops under the threshold. In between, it keeps its last value.
		if(m_tiredness < m_tirednessPenaltyThreshold)
			Winded = false;

		if(m_tiredness > m_maxTiredness)
			Winded = true;

		m_tiredness = Mathf.Clamp(m_tiredness, 0, m_maxTiredness);

		if(Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) {
			m_runTapTimes.Add(Time.time);
		}
		// Times are appended in order, so trimming from the front leaves only the taps inside the
		// window.
		while(m_runTapTimes.Count > 0 && m_runTapTimes[0] < Time.time - m_tapWindow) {
			m_runTapTimes.RemoveAt(0);
		}
		// With the 1-second window the count is taps per second; 3 taps against a max of 6 gives
		// 0.5, so speed is 3 + 3 = 6.
		float tapRatio = Mathf.InverseLerp(0, m_maxTapsPerSecond, m_runTapTimes.Count);

		if(crouched)
			cm.movement.maxForwardSpeed = m_crouchSpeed;
		else if(Winded)
			cm.movement.maxForwardSpeed = m_minWalkSpeed;
		else
			cm.movement.maxForwardSpeed = m_minWalkSpeed + Mathf.Lerp(0, m_maxRunBoost, tapRatio);
	}

	private IEnumerator Panting() {
		for(;;) {
			m_pantSfxCounter = (m_pantSfxCounter + Random.Range(1,3)) % m_pantSounds.Length;
			// Uses this object's own AudioSource through the legacy audio property.
			audio.clip = m_pantSounds[m_pantSfxCounter];
			float tirednessRatio = Mathf.InverseLerp(0, m_maxTiredness, m_tiredness);
			audio.volume = Mathf.Lerp(m_minPantVolume, m_maxPantVolume, tirednessRatio);
			audio.Play();
			// The wait runs from 2 s when fully rested (1/0.5) down to 0.5 s at max tiredness
			// (1/2).
			yield return new WaitForSeconds(Mathf.Lerp(1f / m_minPantFreq, 1f / m_maxPantFreq, tirednessRatio));
		}
	}


}
