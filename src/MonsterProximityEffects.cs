/*
 * Tints this object's material by the player–monster distance. At or below the closest distance it
 * shows the closest colour, at or beyond the farthest it shows the farthest colour, and between
 * the two it blends.
 */
using UnityEngine;

public class MonsterProximityEffects : MonoBehaviour {
	[SerializeField]
	private float m_closestDistance;
	[SerializeField]
	private float m_farthestDistance;
	[SerializeField]
	private Color m_closestColour;
	[SerializeField]
	private Color m_farthestColour;
	[SerializeField]
	private Transform m_player;
	[SerializeField]
	private Transform m_monster;
	void Update () {
		float dist = (m_player.position - m_monster.position).magnitude;
		// InverseLerp clamps to 0–1; with closest 2, farthest 12 and distance 7 it gives 0.5, an
		// even blend.
		float colourIter = Mathf.InverseLerp(m_closestDistance, m_farthestDistance, dist);
		renderer.material.SetColor("_Color",Color.Lerp(m_closestColour, m_farthestColour, colourIter));
		renderer.material.SetColor("_TintColor",Color.Lerp(m_closestColour, m_farthestColour, colourIter));
	}
}
