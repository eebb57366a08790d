// Stands in for the Unity engine (namespace UnityEngine): renderers, textures, cameras, sound and
// animation. Nothing is drawn or heard: sounds started and stopped are printed instead.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Texture : Object { }

	public enum FilterMode { Point, Bilinear }

	public class RenderTexture : Texture {
		public int width, height;
		public FilterMode filterMode = FilterMode.Bilinear;
		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
		}
	}

	public class Material {
		public Texture mainTexture;
		private Dictionary<string, Color> m_colors = new();
		private Dictionary<string, Vector3> m_offsets = new();
		public void SetColor(string name, Color c) => m_colors[name] = c;
		public Color GetColor(string name) => m_colors[name];
		public void SetTextureOffset(string name, Vector3 offset) => m_offsets[name] = offset;
		public Vector3 GetTextureOffset(string name) => m_offsets[name];
	}

	public class Renderer : Component {
		public Material material = new();
	}

	public class Camera : Behaviour {
		public RenderTexture targetTexture;
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool mute;
		public void Play() => Console.WriteLine($"Play {clip.name} {volume:F2}");
		public void Stop() => Console.WriteLine($"Stop {clip.name} {volume:F2}");
	}

	public class Animation : Behaviour {
		public bool isPlaying;
		/// <summary>
		/// Only sets isPlaying, which then stays true; in Unity it turns false again once a
		/// non-looping clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
	}
}
