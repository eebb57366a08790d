/*
 * Sets up low-resolution, point-filtered rendering. PixelTools publishes a static instance holding
 * the screen size and a pixel scale, RTexer makes a render texture of that size for its material,
 * and TargetRTex points a camera at that texture. PixelTools.I must be set before RTexer's Awake
 * reads it.
 */
using UnityEngine;

public class PixelTools : MonoBehaviour {
	public static PixelTools I;
	public float pixelsPerUnit;
	public static Vector3 RoundToPixel(Vector3 v) {
		// Snaps x and y to the nearest 1/pixelsPerUnit step and leaves z untouched; with 16 pixels
		// per unit, x 1.03 gives round(16.48) = 16, so 1.0.
		return new Vector3(Mathf.Round(v.x * I.pixelsPerUnit) / I.pixelsPerUnit, Mathf.Round(v.y * I.pixelsPerUnit) / I.pixelsPerUnit, v.z);
	}
	void Awake() {
		I = this;
	}
	
	public int screenWidth = 320;
	public int screenHeight = 240;
}

public class RTexer : MonoBehaviour {
	void Awake () {
		var rt = new RenderTexture(PixelTools.I.screenWidth, PixelTools.I.screenHeight, 24);
		rt.filterMode = FilterMode.Point;
		renderer.material.mainTexture = rt;
	}
	
	
}
public class TargetRTex : MonoBehaviour {
	public string thingWithRTex;
	void Start () {
		var target = GameObject.Find(thingWithRTex);
		// The lookup runs in Start, after Awake has made the texture; if no object has that name,
		// or it has no renderer, the camera keeps its own target.
		if(target != null && target.renderer != null)
		camera.targetTexture = target.renderer.material.mainTexture as RenderTexture;
	}
}
