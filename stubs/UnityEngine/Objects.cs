// Stand-in for the Unity engine's objects and components (UnityEngine), which can't be had here:
// only the members that src/ and the console host use, in their plainest working form.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// Copies a prefab with its components and their field values; the copy joins the scene and
		// its scripts wake at once.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var copy = new GameObject(original.name) { tag = original.tag };
			foreach (var component in original.components.Skip(1))
				copy.Add(component.Copy());
			copy.transform.position = position;
			Engine.Add(copy);
			Engine.Awake(copy);
			return copy;
		}

		// Takes a GameObject out of the scene at the end of the frame.
		public static void Destroy(Object obj)
		{
			Engine.Destroy((GameObject)obj);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool awake;

		public GameObject(string name)
		{
			this.name = name;
			transform = Add(new Transform());
		}

		public void SetActive(bool value) { activeSelf = value; }
		public T AddComponent<T>() where T : Component, new() { return Add(new T()); }
		public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		internal T Add<T>(T component) where T : Component
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 eulerAngles;
		public Vector3 forward = new Vector3(0, 0, 1);
	}

	// A body of mass 1 with no gravity or drag.
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;
		public void AddForce(Vector3 force) { velocity += force * Time.deltaTime; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
	}

	// A box of the given size centred on its transform.
	public class Collider : Component
	{
		public Vector3 size = Vector3.one;
		public bool isTrigger;

		internal bool Overlaps(Collider other)
		{
			Vector3 a = transform.position, b = other.transform.position;
			return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x
				&& Math.Abs(a.y - b.y) * 2 < size.y + other.size.y
				&& Math.Abs(a.z - b.z) * 2 < size.z + other.size.z;
		}
	}

	public class Collision
	{
		public readonly Transform transform;
		public Collision(Transform transform) { this.transform = transform; }
	}

	// A top-down orthographic camera over the x-z plane: the screen's pixels span viewSize world units.
	public class Camera : Component
	{
		public int pixelWidth, pixelHeight;
		public Vector2 viewSize;

		public static Camera main { get { return Engine.Find<Camera>(); } }

		// The pixel's origin is the bottom left; z is the depth below the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var eye = transform.position;
			return new Vector3(eye.x + (position.x / pixelWidth - 0.5f) * viewSize.x, eye.y - position.z, eye.z + (position.y / pixelHeight - 0.5f) * viewSize.y);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var eye = transform.position;
			return new Vector3(((position.x - eye.x) / viewSize.x + 0.5f) * pixelWidth, ((position.z - eye.z) / viewSize.y + 0.5f) * pixelHeight, eye.y - position.y);
		}

		internal bool Sees(Collider box)
		{
			Vector3 eye = transform.position, at = box.transform.position;
			return Math.Abs(at.x - eye.x) * 2 < viewSize.x + box.size.x && Math.Abs(at.z - eye.z) * 2 < viewSize.y + box.size.z;
		}
	}

	public class Sprite : Object
	{
	}
}
