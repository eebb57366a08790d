// Stands in for the two Standard Assets scripts that src/ uses: CharacterMotor walks its
// CharacterController ahead while W or UpArrow is held; MouseLook only has to be switched on and off.
using UnityEngine;

public class CharacterMotor : MonoBehaviour {
	public class Movement {
		public float maxForwardSpeed = 3f;
	}
	public Movement movement = new Movement();

	void Update() {
		bool ahead = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow);
		GetComponent<CharacterController>().Move(ahead ? transform.forward * movement.maxForwardSpeed * Time.deltaTime : Vector3.zero);
	}
}

public class MouseLook : MonoBehaviour { }
