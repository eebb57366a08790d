/*
 * Plays a footstep sound each time the object has moved farther than the step distance since the
 * last step. Each step spawns a temporary object at the current position with its own audio
 * source, and that object is destroyed when the clip ends.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class EnemyStepper : MonoBehaviour {
	[SerializeField]
	private AudioClip[] m_stepSounds;

	[SerializeField]
	private float m_stepDistance = 0.6f;

	private Vector3 m_lastStepPosition;
	private int m_stepSfxCounter;
	private float m_currentStepDistance;

	void Start () {
		m_lastStepPosition = transform.position;
		m_currentStepDistance = m_stepDistance;
	}

	void Update () {
		if((transform.position - m_lastStepPosition).magnitude > m_currentStepDistance) {
			m_currentStepDistance = m_stepDistance;
			// Range(1,3) on ints returns 1 or 2, so with three or more clips the same clip never
			// plays twice in a row; with 4 clips, index 3 plus 2 wraps to 1. An empty array makes
			// the modulo throw.
			m_stepSfxCounter = (m_stepSfxCounter + Random.Range(1,3)) % m_stepSounds.Length;
			var go = new GameObject("One shot audio");
			var clip = m_stepSounds[m_stepSfxCounter];
			go.transform.position = transform.position;
			var audio = go.AddComponent("AudioSource") as AudioSource;
			audio.clip = clip;
			audio.volume = 1.5f;
			audio.Play();
			GameObject.Destroy(go, clip.length);

			m_lastStepPosition = transform.position;
		}
	}
}
