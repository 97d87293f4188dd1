// Stand-in for the Unity engine's player loop, input and saved preferences (UnityEngine), which
// can't be had here: the host adds the scene's objects, sets the input and runs frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<GameObject> destroyed = new List<GameObject>();
		static readonly List<(MonoBehaviour script, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly HashSet<Collider> seen = new HashSet<Collider>();
		static float time;

		// The object joins the scene; its scripts wake at the start of the next frame.
		public static void Add(GameObject obj) { scene.Add(obj); }

		// Empties the scene for a new one.
		public static void Clear()
		{
			scene.Clear();
			destroyed.Clear();
			invokes.Clear();
			touching.Clear();
			seen.Clear();
			Input.HoldMouseButton(false);
			Input.NextFrame();
		}

		internal static T Find<T>() { return scene.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null); }

		// Sends a message, such as OnApplicationQuit, to every script of the scene.
		public static void SendAll(string message, params object[] args)
		{
			foreach (var obj in scene.ToArray())
				Send(obj, message, args);
		}

		public static void Frame()
		{
			// Awake goes to every object not yet woken, inactive ones too. Unity holds Awake back
			// until the GameObject is active.
			foreach (var obj in scene.Where(o => !o.awake).ToArray())
				Awake(obj);
			foreach (var script in Scripts().Where(s => !s.started))
			{
				script.started = true;
				Send(script, "Start");
			}
			foreach (var script in Scripts().Where(s => s.started))
				Send(script, "Update");
			time += Time.deltaTime;
			foreach (var call in invokes.Where(c => c.due <= time).ToArray())
			{
				invokes.Remove(call);
				Send(call.script, call.method);
			}
			// Physics and its callbacks run here after Update, once a frame. Unity steps physics
			// on a fixed timestep, before Update.
			Physics();
			scene.RemoveAll(destroyed.Contains);
			destroyed.Clear();
			Input.NextFrame();
		}

		internal static void Awake(GameObject obj)
		{
			obj.awake = true;
			Send(obj, "Awake");
		}

		internal static void Destroy(GameObject obj) { destroyed.Add(obj); }

		internal static void Invoke(MonoBehaviour script, string method, float delay) { invokes.Add((script, method, time + delay)); }

		static MonoBehaviour[] Scripts() { return scene.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray(); }

		static void Send(GameObject obj, string message, params object[] args)
		{
			foreach (var script in obj.GetComponents<MonoBehaviour>())
				Send(script, message, args);
		}

		static void Send(MonoBehaviour script, string message, params object[] args)
		{
			var method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// A method whose parameter count differs is skipped, so an OnCollisionEnter declared
			// without its Collision is not called here. Unity calls it either way.
			if (method != null && method.GetParameters().Length == args.Length)
				method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// Moves the bodies, reports the boxes that begin to overlap, then those that leave the view.
		static void Physics()
		{
			var active = scene.Where(o => o.activeSelf).ToArray();
			foreach (var body in active.SelectMany(o => o.GetComponents<Rigidbody>()).Where(b => !b.isKinematic))
				body.transform.position += body.velocity * Time.deltaTime;

			var boxes = active.SelectMany(o => o.GetComponents<Collider>()).Select(c => (box: c, body: c.GetComponent<Rigidbody>())).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < boxes.Length; i++)
			{
				for (int j = i + 1; j < boxes.Length; j++)
				{
					var (a, b) = (boxes[i].box, boxes[j].box);
					if (!Moves(boxes[i].body) && !Moves(boxes[j].body) || !a.Overlaps(b) || !now.Add((a, b)) || touching.Contains((a, b)))
						continue;
					if (a.isTrigger || b.isTrigger)
					{
						Send(a.gameObject, "OnTriggerEnter", b);
						Send(b.gameObject, "OnTriggerEnter", a);
					}
					else
					{
						Send(a.gameObject, "OnCollisionEnter", new Collision(b.transform));
						Send(b.gameObject, "OnCollisionEnter", new Collision(a.transform));
					}
				}
			}
			touching = now;

			var camera = Camera.main;
			foreach (var (box, _) in boxes)
			{
				// OnBecameInvisible here follows colliders leaving the camera's box. Unity sends
				// it for renderers.
				if (camera.Sees(box))
					seen.Add(box);
				else if (seen.Remove(box))
					Send(box.gameObject, "OnBecameInvisible");
			}
		}

		static bool Moves(Rigidbody body) { return body != null && !body.isKinematic; }
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static bool held, down, up;

		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		// The host's side: a key goes down, or the left button is held or let go, for the next frame.
		public static void PressKey(KeyCode key) { pressed.Add(key); }

		public static void HoldMouseButton(bool hold)
		{
			down = hold && !held;
			up = held && !hold;
			held = hold;
		}

		internal static void NextFrame()
		{
			pressed.Clear();
			down = up = false;
		}
	}

	// Kept in a file in the current folder, so that the values outlive the run.
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				return values ??= File.Exists(file)
					? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
					: new Dictionary<string, string>();
			}
		}

		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var value) ? value : defaultValue; }
		public static int GetInt(string key, int defaultValue) { return int.TryParse(GetString(key, null), out var value) ? value : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

		public static void SetString(string key, string value)
		{
			// Each set rewrites the whole file at once. Unity keeps changes in memory until
			// PlayerPrefs.Save or quitting.
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		static void Save() { File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value)); }
	}
}
