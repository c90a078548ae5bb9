// Stand-in for the Unity engine: UnityEvent (UnityEngine.Events), EventSystem (UnityEngine.EventSystems) and the
// UI components (UnityEngine.UI). Nothing is drawn: the components keep the state that scripts and the host read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	/// <summary>Persistent listeners (target object + public method name, as a view wires them) are called by
	/// reflection.</summary>
	public abstract class UnityEventBase
	{
		readonly List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();

		internal void AddPersistentListener(Object target, string method)
		{
			persistent.Add(new KeyValuePair<Object, string>(target, method));
		}

		internal UnityEventBase Clone(Dictionary<Object, Object> map)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (var call in persistent)
				copy.persistent.Add(new KeyValuePair<Object, string>(map.TryGetValue(call.Key, out Object t) ? t : call.Key, call.Value));
			return copy;
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (var call in persistent.ToArray())
			{
				if (call.Key == null)
					continue;
				MethodInfo m = call.Key.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.FirstOrDefault(x => x.Name == call.Value && x.GetParameters().Length <= args.Length);
				if (m != null)
					Engine.Call(call.Key, m, m.GetParameters().Length == 0 ? null : args);
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void Invoke()
		{
			InvokePersistent(new object[0]);
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	/// <summary>There is no pointer layout: the pointer is never over UI.</summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; } = new EventSystem();

		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}

namespace UnityEngine
{
	/// <summary>The alpha that CrossFadeAlpha fades, apart from the Graphic's colour.</summary>
	public sealed class CanvasRenderer
	{
		float alpha = 1f;
		public float GetAlpha() { return alpha; }
		public void SetAlpha(float alpha) { this.alpha = alpha; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;

		[NonSerialized] CanvasRenderer mCanvasRenderer;
		[NonSerialized] Coroutine fade;

		public CanvasRenderer canvasRenderer { get { return mCanvasRenderer ?? (mCanvasRenderer = new CanvasRenderer()); } }

		/// <summary>At once when the duration is 0 or the object is inactive, else over the duration.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			if (fade != null)
				fade.done = true;
			fade = null;
			if (duration <= 0f || !gameObject.activeInHierarchy)
				canvasRenderer.SetAlpha(alpha);
			else
				fade = StartCoroutine(Fade(canvasRenderer.GetAlpha(), alpha, duration));
		}

		IEnumerator Fade(float from, float to, float duration)
		{
			for (float t = 0f; t < duration; )
			{
				t += Time.unscaledDeltaTime;
				canvasRenderer.SetAlpha(Mathf.Lerp(from, to, t / duration));
				yield return null;
			}
		}
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	/// <summary>The host clicks through onClick.Invoke() when the button is active and interactable.</summary>
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	/// <summary>Positions are kept as set (no content layout); a change raises onValueChanged.</summary>
	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		float horizontal, vertical;

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public float horizontalNormalizedPosition
		{
			get { return horizontal; }
			set { if (horizontal != value) { horizontal = value; onValueChanged.Invoke(new Vector2(horizontal, vertical)); } }
		}

		public float verticalNormalizedPosition
		{
			get { return vertical; }
			set { if (vertical != value) { vertical = value; onValueChanged.Invoke(new Vector2(horizontal, vertical)); } }
		}
	}

	/// <summary>Range 0..1, as a new Slider has.</summary>
	public class Slider : Selectable
	{
		public float value { get; set; }
		public float normalizedValue { get { return value; } set { this.value = Mathf.Clamp01(value); } }
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		public ScaleMode uiScaleMode { get; set; }
		public float scaleFactor { get; set; } = 1f;
	}

	public class LayoutElement : UIBehaviour
	{
		public float preferredWidth { get; set; } = -1f;
	}
}
