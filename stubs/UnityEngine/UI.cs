// A plain stand-in for the Unity engine: the UI components and UnityEvent.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text { get; set; } = string.Empty;
	}

	public class Image : Component
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; }
	}

	public class Button : Component
	{
		public UnityEvent onClick { get; set; } = new UnityEvent();
	}

	public class Slider : Component
	{
		public float value { get; set; }
		public float maxValue { get; set; }
	}

	public class Toggle : Component
	{
		/// <summary>
		/// No onValueChanged event here; Unity's Toggle raises one when isOn changes.
		/// </summary>
		public bool isOn { get; set; }
		public bool interactable { get; set; } = true;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray()) {
				call();
			}
		}
	}
}
