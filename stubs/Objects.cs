// Stands in for the Unity engine (namespace UnityEngine): objects, components and transforms.
// Scale is not passed on to children here: lossyScale is the object's own scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }
		/// <summary>
		/// Only null converts to false here; Unity also gives false for a destroyed object.
		/// </summary>
		public static implicit operator bool(Object o) => (object)o != null;
		/// <summary>
		/// The argument is cast to GameObject, so passing a component throws here, whereas Unity
		/// destroys just that component.
		/// </summary>
		public static void Destroy(Object obj, float t) => Engine.s_doomed.Add(((GameObject)obj, Time.time + t));
	}

	public class GameObject : Object {
		internal List<Component> m_components = new();
		public bool active = true;
		public Transform transform;
		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.s_objects.Add(this);
		}
		public Renderer renderer => GetComponent<Renderer>();
		public static GameObject Find(string name) => Engine.s_objects.Find(o => o.active && o.name == name);
		public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
		public Component AddComponent(string type) => Add((Component)Activator.CreateInstance(Type.GetType("UnityEngine." + type)));
		private Component Add(Component c) {
			c.gameObject = this;
			m_components.Add(c);
			return c;
		}
		public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() =>
			m_components.OfType<T>().Concat(transform.m_children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		public void SendMessage(string method, SendMessageOptions options) => Send(method);
		internal void Send(string method, params object[] args) {
			foreach(var c in m_components.ToArray())
				Engine.Call(c, method, args);
		}
	}

	public enum SendMessageOptions { DontRequireReceiver }

	public class Component : Object {
		public GameObject gameObject;
		internal bool m_awoken, m_started;
		public override string name => gameObject.name;
		public Transform transform => gameObject.transform;
		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Camera camera => GetComponent<Camera>();
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class Transform : Component, IEnumerable {
		private Transform m_parent;
		internal List<Transform> m_children = new();
		public Vector3 localPosition, localScale = new(1, 1, 1);
		public Quaternion localRotation = Quaternion.identity;
		public Transform parent {
			get => m_parent;
			// Keeps localPosition and leaves the old parent's child list as it is; Unity keeps the
			// world position instead and removes the child from its old parent.
			set { m_parent = value; value.m_children.Add(this); }
		}
		public Vector3 position {
			get => m_parent ? m_parent.position + m_parent.rotation * localPosition : localPosition;
			set => localPosition = m_parent ? Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position) : value;
		}
		public Quaternion rotation {
			get => m_parent ? m_parent.rotation * localRotation : localRotation;
			set => localRotation = m_parent ? Quaternion.Inverse(m_parent.rotation) * value : value;
		}
		public Vector3 lossyScale => localScale;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public IEnumerator GetEnumerator() => m_children.GetEnumerator();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(routine);
	}

	public class SerializeField : Attribute { }

	public class RequireComponent : Attribute {
		public RequireComponent(Type type) { }
	}
}
