/*
 * Keeps a static instance of the player with accessors for control, the camera and ducking. Each
 * frame, a left click casts a ray from the camera up to the interact distance and sends OnInteract
 * to the object it hits.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	private static Player s_instance;

	[SerializeField]
	private Camera m_camera;
	[SerializeField]
	private float m_interactDistance = 1f;

	/// <summary>
	/// Setting InControl also enables or disables the CharacterMotor and every MouseLook under the
	/// player, so Awake must have set the instance first.
	/// </summary>
	private static bool s_inControl = true;

	public static bool InControl { 
		get {
			return s_inControl;
		} set {
			s_inControl = value;
			s_instance.GetComponentInChildren<CharacterMotor>().enabled = value;
			foreach(MouseLook ml in s_instance.GetComponentsInChildren<MouseLook>()) {
				ml.enabled = value;
			}
		}
	}

	public static Camera Cam {
		get {
			return s_instance.m_camera;
		}
	}

	public static bool Ducking {
		get {
			// Reads Space directly, the same key MovementManager uses for crouching, so it is true
			// even while control is off.
			return Input.GetKey(KeyCode.Space);
		}
	}

	void Awake() {
		s_instance = this;
	}

	void Start () {


	}
	
	// Update is called once per frame
	void Update () {
		RaycastHit r;
		if(Input.GetMouseButtonDown(0) &&
		   Physics.Raycast(m_camera.transform.position, m_camera.transform.forward, out r, m_interactDistance))
		   {
			Debug.Log("hit " + r.transform.name);
			// DontRequireReceiver lets clicks on objects without an OnInteract method pass
			// silently.
			r.transform.gameObject.SendMessage("OnInteract", 
			                                   SendMessageOptions.DontRequireReceiver);
		}
	}
}
