// Stand-in for Unity's UI (UnityEngine.UI and UnityEngine.EventSystems): the members that src/ calls.
// Nothing is drawn: Text measures itself with a fixed advance per character and a fixed line height,
// a Button is clicked by the host through Press, and a ScrollRect moves its content after a flick,
// slowing down and kept within its bounds as a clamped one is.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return gameObject.activeInHierarchy;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform
		{
			get
			{
				return GetComponent<RectTransform>();
			}
		}
	}

	public class Image : Graphic
	{
	}

	public class Text : Graphic
	{
		const float Advance = 20;
		const float LineHeight = 40;

		public string text = string.Empty;

		IEnumerable<string> Lines
		{
			get
			{
				return text.Split('\n').Select(line => line.TrimEnd('\r'));
			}
		}

		public float preferredWidth
		{
			get
			{
				return Lines.Max(line => line.Length) * Advance;
			}
		}

		public float preferredHeight
		{
			get
			{
				float lineLength = Math.Max(1, (float)Math.Floor(rectTransform.rect.width / Advance));
				return Lines.Sum(line => Math.Max(1, (float)Math.Ceiling(line.Length / lineLength))) * LineHeight;
			}
		}
	}

	public class Button : UIBehaviour
	{
		public bool interactable = true;

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

		public void Press()
		{
			if (interactable)
			{
				onClick.Invoke();
			}
		}

		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action listener)
			{
				listeners.Add(listener);
			}

			internal void Invoke()
			{
				foreach (Action listener in listeners)
				{
					listener();
				}
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		const float DecelerationRate = 0.135f;

		public RectTransform content;
		public Vector2 velocity;

		public void StopMovement()
		{
			velocity = new Vector2(0, 0);
		}

		void Update()
		{
			float end = Math.Max(0, content.sizeDelta.y - GetComponent<RectTransform>().sizeDelta.y);
			content.anchoredPosition = new Vector2(content.anchoredPosition.x, Math.Clamp(content.anchoredPosition.y + velocity.y * Time.deltaTime, 0, end));
			velocity = new Vector2(velocity.x, velocity.y * (float)Math.Pow(DecelerationRate, Time.deltaTime));
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper helper);
	}

	public class VertexHelper
	{
		readonly List<UIVertex> vertices = new List<UIVertex>();

		public int currentVertCount
		{
			get
			{
				return vertices.Count;
			}
		}

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(vertices);
		}

		public void Clear()
		{
			vertices.Clear();
		}

		public void AddUIVertexTriangleStream(List<UIVertex> stream)
		{
			vertices.AddRange(stream);
		}
	}
}
