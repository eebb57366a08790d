/*
 * Moves the main texture to a random offset in 0–1 on both axes every frame.
 */
using UnityEngine;

public class RandomUV : MonoBehaviour {
	void Update () {
		renderer.material.SetTextureOffset("_MainTex", new Vector3(Random.Range(0f,1f), Random.Range(0f,1f)));
	}
}
