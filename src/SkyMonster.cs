/*
 * A watcher kept as a static instance that stays idle until Go starts its animation and an endless
 * turning coroutine. Its sight test, also read by Monster through LitUp, needs an unobstructed ray
 * to the player and the player inside the view angle; being seen within 2 units loads END. While
 * unseeing, it aims near straight down; while seeing, it turns toward the player. The sight result
 * is drawn as a corner label.
 */
using UnityEngine;
using System.Collections;

public class SkyMonster : MonoBehaviour {
	private static SkyMonster s_instance;

	[SerializeField]
	private Transform m_raycastTo;
	[SerializeField]
	private Collider m_playerCollider;
	[SerializeField]
	private float m_viewAngle;
	[SerializeField]
	private float m_turningRate;
	[SerializeField]
	private float m_seeingDistance;
	[SerializeField]
	private float m_seeingDistanceDucking;
	[SerializeField]
	private Animation m_animation;
	
  /// <summary>
  /// LitUp and Go both use the static instance, so they need this object's Awake to have run.
  /// </summary>
  public static bool LitUp {
    get {
      return s_instance.CanSeePlayer;
    }
  }
  public static void Go() {
    s_instance.m_animation.Play();
    s_instance.StartCoroutine(s_instance.Track());
  }

  private bool CanSeePlayer {
		get {
			RaycastHit r;
			Physics.Raycast(transform.position, m_raycastTo.position - transform.position, out r, Player.Ducking ? m_seeingDistanceDucking : m_seeingDistance);
			bool rayResult = r.collider == m_playerCollider;
			float dot = Vector3.Dot(transform.forward.normalized, (m_raycastTo.position - transform.position).normalized);
			// The same pseudo-angle as Monster: dot 1 gives 0, and dot 0 or less gives 90.
			float angleToPlayer = Mathf.Lerp(90, 0f, dot);
      bool angleResult = angleToPlayer < m_viewAngle;
      return rayResult && angleResult;
    }
  }


  void Awake() {
    s_instance = this;
  }

	private bool m_tracking;

	private IEnumerator Track () {
		while(true) {
			yield return StartCoroutine(Turn ());
		} 
	}

	void Update() {
    bool canSee = CanSeePlayer;

		if(canSee) {
			if( (m_raycastTo.position - transform.position).magnitude < 2f) {
				Application.LoadLevel("END");
			}
		}

	}

	 private IEnumerator Turn() {
    if(!CanSeePlayer) {
      // One unit below plus up to 0.2 on each horizontal axis keeps the aim within about 16
      // degrees of straight down.
      Vector3 targetPos = transform.position + Vector3.down + Random.Range(-0.2f, 0.2f) * Vector3.right + Random.Range(-0.2f, 0.2f) * Vector3.forward;
      // Each phase runs 2.5 to 4.5 seconds, so the choice between searching and following is only
      // revisited that often.
      float turnTime = Random.Range(2.5f, 4.5f);
      Quaternion targetRot = Quaternion.LookRotation (targetPos - transform.position);
      for(float i = 0; i < turnTime; i += Time.deltaTime) {
        transform.rotation = Quaternion.RotateTowards (transform.rotation, targetRot, m_turningRate * Time.deltaTime);
        yield return null;
      }
  }
  else {
    Vector3 targetPos = m_raycastTo.position;
      float turnTime = Random.Range(2.5f, 4.5f);
      Quaternion targetRot = Quaternion.LookRotation (targetPos - transform.position);
      for(float i = 0; i < turnTime; i += Time.deltaTime) {
        transform.rotation = Quaternion.RotateTowards (transform.rotation, targetRot, m_turningRate * Time.deltaTime);
        yield return null;
    }
  }
}
  


  void OnGUI() {
    // Shows True or False in a 200×100 box at the top-left corner.
    GUI.Label(new Rect(0,0,200,100), ""+CanSeePlayer);
  }
}
