/*
 * Shows a note close-up when the player clicks it or walks into its trigger. The camera eases in
 * front of the note, waits for a click or Space, then eases back, with player control off the
 * whole time. A static flag allows only one note on screen at once, and a static count of found
 * notes starts the sky monster from the third find on. Dismissing a note activates its linked
 * object, which starts inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class Note : MonoBehaviour {
	[SerializeField]
	private float m_transitionDuration = 0.5f;
	[SerializeField]
	private GameObject m_activateThis;

	/// <summary>
	/// Shared by every note: one is the on-screen lock, the other the number of distinct notes
	/// found.
	/// </summary>
	private static bool s_showingNote;
	private static int s_found;
	private bool m_found;

	public void OnInteract() {
		Debug.Log("OnInteract Note: " + gameObject.name);
		StartCoroutine(ShowNote());
	}

	public void OnTriggerEnter(Collider c) {
		Debug.Log("lol");
		// Walking in only opens a note that has not been found yet; clicking through OnInteract
		// can reopen it.
		if(!m_found && c.gameObject.GetComponent<Player>() != null)
			StartCoroutine(ShowNote());
	}

	private bool MonsterAlive {
		set {
			m_activateThis.active = value;
			// Only direct children are switched, not deeper descendants.
			foreach(Transform child in m_activateThis.transform) {
				child.gameObject.active = value;
			}
		}
	}

	private IEnumerator ShowNote() {
		// A request that arrives while any note is showing is dropped.
		if(s_showingNote) {
			yield break;
		}
		if(!m_found) {
			m_found = true;
			s_found++;
			// Every later first find also satisfies >= 3, so Go is called again on the fourth note
			// and beyond.
			if(s_found >= 3) {
				SkyMonster.Go();
			}
		}

		// Stop player motion
		s_showingNote = true;
		Player.InControl = false;
		
		// Move camera right in front of object,
		// wait for "ok" and then animate motion back

		var cam = Player.Cam;
		Vector3 originalPos = cam.transform.position;
		Quaternion originalRot = cam.transform.rotation;

		// The camera sits 1.8 times the note's world y scale back along the note's negative
		// forward axis, looking at its centre with the note's up as up.
		Vector3 targetPos = transform.position - transform.forward * transform.lossyScale.y * 1.8f;
		Quaternion targetRot = Quaternion.identity;
		targetRot.SetLookRotation(transform.position - targetPos, transform.up);

		for(float i = 0; i < m_transitionDuration; i += Time.deltaTime) {
			float iterator = Mathf.SmoothStep(0, 1f, i / m_transitionDuration);
			cam.transform.position = Vector3.Lerp(originalPos, targetPos, iterator);
			cam.transform.rotation = Quaternion.Lerp(originalRot, targetRot, iterator);
			yield return null;
		}
		// This note's own sound stops once the camera arrives.
		audio.Stop();

		cam.transform.rotation = targetRot;
		cam.transform.position = targetPos;

		// The Down checks are true only on the frame of a new press, so a button or key already
		// held does not dismiss the note.
		while(!Input.GetMouseButtonDown(0) && !Input.GetKeyDown(KeyCode.Space)) {
			yield return null;
		}
		MonsterAlive = true;
		for(float i = 0; i < m_transitionDuration; i += Time.deltaTime) {
			// Runs the same ease backward, from 1 down to 0.
			float iterator = 1f - Mathf.SmoothStep(0, 1f, i / m_transitionDuration);
			cam.transform.position = Vector3.Lerp(originalPos, targetPos, iterator);
			cam.transform.rotation = Quaternion.Lerp(originalRot, targetRot, iterator);
			yield return null;
		}

		cam.transform.position = originalPos;
		cam.transform.rotation = originalRot;

		Player.InControl = true;
		s_showingNote = false;
	}

	void Awake() {
		MonsterAlive = false;
	}
}
