// Stand-in for the Unity engine (UnityEngine): only the members that src/ calls, the few that the
// example needs to build a scene, and Host, which plays the engine's frame loop and focus changes.
// Nothing is rendered: every object's transform is a RectTransform, and position is the parent's
// position plus anchoredPosition.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = source.Copy(copies);
			foreach (KeyValuePair<Object, Object> pair in copies)
			{
				// Only public instance fields are copied, and arrays and lists in them stay shared
				// with the original; Unity also copies private serialized fields and clones arrays
				// and lists.
				foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					object value = field.GetValue(pair.Key);
					if (value is Object reference && copies.ContainsKey(reference))
					{
						value = copies[reference];
					}
					else if (value is Gradient gradient)
					{
						value = new Gradient { alphaKeys = gradient.alphaKeys };
					}
					field.SetValue(pair.Value, value);
				}
			}
			copy.Wake();
			return (T)copies[original];
		}

		public static void Destroy(GameObject gameObject)
		{
			// Detaches and deactivates at once and takes only a GameObject; Unity's Destroy takes
			// any Object and waits until the end of the frame.
			gameObject.transform.SetParent(null, false);
			gameObject.Remove();
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> Live = new List<GameObject>();
		readonly List<Component> components = new List<Component>();
		public string name;

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<RectTransform>();
			Live.Add(this);
		}

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy
		{
			get
			{
				return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
			}
		}

		public Transform transform
		{
			get
			{
				return (Transform)components[0];
			}
		}

		internal IEnumerable<MonoBehaviour> Behaviours
		{
			get
			{
				return components.OfType<MonoBehaviour>();
			}
		}

		public void SetActive(bool value)
		{
			// Only sets the flag; in Unity, activating an object runs OnEnable and, the first
			// time, Awake at once, while here nothing runs until the next Host.RunFrame.
			activeSelf = value;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			// No Awake here; Unity runs Awake on a component added to an active object before
			// AddComponent returns, while here it waits for the next Host.RunFrame.
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		internal GameObject Copy(Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(name) { activeSelf = activeSelf };
			copies[this] = copy;
			copies[transform] = copy.transform;
			foreach (Component component in components.Skip(1))
			{
				Component added = (Component)Activator.CreateInstance(component.GetType(), true);
				added.gameObject = copy;
				copy.components.Add(added);
				copies[component] = added;
			}
			foreach (Transform child in transform.Children)
			{
				child.gameObject.Copy(copies).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		internal void Wake()
		{
			if (!activeInHierarchy)
			{
				return;
			}
			foreach (MonoBehaviour behaviour in Behaviours)
			{
				behaviour.Wake();
			}
			foreach (Transform child in transform.Children)
			{
				child.gameObject.Wake();
			}
		}

		internal void Remove()
		{
			activeSelf = false;
			Live.Remove(this);
			foreach (Transform child in transform.Children)
			{
				child.gameObject.Remove();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get
			{
				return gameObject.transform;
			}
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		bool awoken;
		bool started;

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Send("Awake");
			}
		}

		internal void RunFrame()
		{
			Wake();
			if (!started)
			{
				started = true;
				Send("Start");
			}
			Send("Update");
		}

		internal void Send(string message, params object[] arguments)
		{
			Type[] types = arguments.Select(argument => argument.GetType()).ToArray();
			for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, types);
				if (method != null)
				{
					method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
					return;
				}
			}
		}
	}

	public class ScriptableObject : Object
	{
	}

	public class Transform : Component
	{
		internal readonly List<Transform> Children = new List<Transform>();
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 localEulerAngles;

		public Transform parent { get; private set; }

		public int childCount
		{
			get
			{
				return Children.Count;
			}
		}

		public Vector3 position
		{
			get
			{
				Vector3 local = ((RectTransform)this).anchoredPosition3D;
				return parent == null ? local : parent.position + local;
			}
		}

		public Transform GetChild(int index)
		{
			return Children[index];
		}

		public Transform Find(string name)
		{
			// Matches a direct child's name only; Unity's Find also follows paths such as "a/b".
			return Children.FirstOrDefault(child => child.gameObject.name == name);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			// worldPositionStays is ignored and the local position is always kept; Unity with true
			// moves the object so that its world position stays.
			this.parent?.Children.Remove(this);
			this.parent = parent;
			parent?.Children.Add(this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector3 anchoredPosition3D;

		public Vector2 anchoredPosition
		{
			get
			{
				return new Vector2(anchoredPosition3D.x, anchoredPosition3D.y);
			}
			set
			{
				anchoredPosition3D = new Vector3(value.x, value.y, anchoredPosition3D.z);
			}
		}

		public Rect rect
		{
			get
			{
				return new Rect { width = sizeDelta.x, height = sizeDelta.y };
			}
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool blocksRaycasts = true;
		public bool interactable = true;
	}

	public class AudioSource : MonoBehaviour
	{
		public bool mute;

		void Awake()
		{
			Play();
		}

		public void Play()
		{
			Console.WriteLine(mute ? "(sound) " + gameObject.name + ", muted" : "(sound) " + gameObject.name);
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").First();
			return new TextAsset { bytes = File.ReadAllBytes(file) } as T;
		}
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string persistentDataPath;
		public static string productName;
	}

	public static class Input
	{
		public static bool multiTouchEnabled = true;
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }

		internal static void Advance(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			time += deltaTime;
		}
	}

	public static class Host
	{
		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			foreach (MonoBehaviour behaviour in ActiveBehaviours())
			{
				if (behaviour.gameObject.activeInHierarchy)
				{
					behaviour.RunFrame();
				}
			}
		}

		public static void Focus(bool focus)
		{
			foreach (MonoBehaviour behaviour in ActiveBehaviours())
			{
				behaviour.Send("OnApplicationFocus", focus);
			}
		}

		static List<MonoBehaviour> ActiveBehaviours()
		{
			return GameObject.Live.Where(gameObject => gameObject.activeInHierarchy).SelectMany(gameObject => gameObject.Behaviours).ToList();
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Min(float a, float b)
		{
			return Math.Min(a, b);
		}

		public static float Max(float a, float b)
		{
			return Math.Max(a, b);
		}

		public static float Round(float value)
		{
			return (float)Math.Round(value);
		}

		public static float Sin(float value)
		{
			return (float)Math.Sin(value);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}
	}

	public struct Rect
	{
		public float width;
		public float height;
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white
		{
			get
			{
				return new Color(1, 1, 1, 1);
			}
		}

		public static Color operator *(Color a, Color b)
		{
			return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	public class Gradient
	{
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

		public Color Evaluate(float time)
		{
			GradientAlphaKey[] keys = alphaKeys.OrderBy(key => key.time).ToArray();
			GradientAlphaKey before = keys.LastOrDefault(key => key.time <= time, keys[0]);
			GradientAlphaKey after = keys.FirstOrDefault(key => key.time >= time, keys[keys.Length - 1]);
			// Only alpha is read from the keys and the colour is always white; Unity's Evaluate
			// also blends the colour keys.
			float alpha = before.time == after.time ? before.alpha : before.alpha + (after.alpha - before.alpha) * (time - before.time) / (after.time - before.time);
			return new Color(1, 1, 1, alpha);
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector3 normal;
		public Vector3 tangent;
		public Vector3 uv0;
		public Vector3 uv1;
	}

	public class HideInInspectorAttribute : Attribute
	{
	}

	public class AddComponentMenuAttribute : Attribute
	{
		public AddComponentMenuAttribute(string menuName)
		{
		}
	}
}
