// Stand-in for the HOTween tween library (Holoville.HOTween): a small tween engine with the members the
// scripts call. Tweens move float or Vector3 fields and properties, found by name, each frame.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseInCubic, EaseOutCubic }

	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	public enum WarningLevel { None, Verbose }

	public class TweenParms
	{
		internal List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType ease = EaseType.EaseOutCubic;
		internal float delay;
		internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal TweenDelegate.TweenCallback onUpdate, onComplete;

		public TweenParms Prop(string propName, object endValue) { props.Add(new KeyValuePair<string, object>(propName, endValue)); return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms Delay(float seconds) { delay = seconds; return this; }
		public TweenParms UpdateType(UpdateType type) { updateType = type; return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallback callback) { onUpdate = callback; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback; return this; }
	}

	/// <summary>One running tween: waits its delay, then takes the start values and eases to the end values.</summary>
	public class Tweener
	{
		internal object target;
		internal TweenParms parms;
		internal float duration, elapsed;
		internal bool started, killed;
		internal MemberInfo[] members;
		internal object[] from;

		internal object Get(MemberInfo m)
		{
			return m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target);
		}

		internal void Set(MemberInfo m, object v)
		{
			if (m is FieldInfo f) f.SetValue(target, v); else ((PropertyInfo)m).SetValue(target, v);
		}

		internal void Start()
		{
			started = true;
			members = new MemberInfo[parms.props.Count];
			from = new object[members.Length];
			for (int i = 0; i < members.Length; i++)
			{
				string name = parms.props[i].Key;
				members[i] = (MemberInfo)target.GetType().GetField(name) ?? target.GetType().GetProperty(name);
				from[i] = Get(members[i]);
			}
			if (HOTween.overwrite) HOTween.Overwrite(this);
		}

		/// <summary>Advances by dt seconds; answers true when the tween has finished.</summary>
		internal bool Step(float dt)
		{
			elapsed += dt;
			if (elapsed < parms.delay) return false;
			if (!started) Start();
			float t = duration > 0 ? Mathf.Clamp01((elapsed - parms.delay) / duration) : 1f;
			float e = t;
			if (parms.ease == EaseType.EaseInCubic) e = t * t * t;
			else if (parms.ease == EaseType.EaseOutCubic) e = (t - 1) * (t - 1) * (t - 1) + 1;
			for (int i = 0; i < members.Length; i++)
			{
				object to = parms.props[i].Value;
				// Only Vector3 and float values are eased here, and any other type fails the float
				// cast, whereas HOTween also tweens types such as Color and Quaternion.
				if (from[i] is Vector3 a) Set(members[i], a + ((Vector3)to - a) * e);
				else { float f = (float)from[i]; Set(members[i], f + ((float)to - f) * e); }
			}
			if (parms.onUpdate != null) parms.onUpdate();
			return t >= 1f;
		}
	}

	public static class HOTween
	{
		public static WarningLevel warningLevel = WarningLevel.Verbose;
		internal static bool overwrite;
		static List<Tweener> tweens = new List<Tweener>();
		static TweenRunner runner;

		/// <summary>Creates the hidden persistent object whose Update steps every tween.</summary>
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
		{
			// All three arguments are ignored here, and the runner always survives scene loads,
			// which HOTween does only when permanentInstance is true.
			if (runner != null) return;
			GameObject go = new GameObject("HOTween");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<TweenRunner>();
		}

		public static void EnableOverwriteManager(bool enable)
		{
			overwrite = enable;
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			if (runner == null) Init(false, false, true);
			Tweener tweener = new Tweener { target = target, duration = duration, parms = parms };
			tweens.Add(tweener);
			return tweener;
		}

		public static void Kill(Tweener tweener)
		{
			tweener.killed = true;
			tweens.Remove(tweener);
		}

		/// <summary>Kills the other started tweens that move a property of the same target.</summary>
		internal static void Overwrite(Tweener tweener)
		{
			foreach (Tweener other in tweens.ToArray())
			{
				if (other != tweener && other.started && other.target == tweener.target)
				{
					foreach (MemberInfo m in other.members)
						if (System.Array.IndexOf(tweener.members, m) >= 0) { Kill(other); break; }
				}
			}
		}

		internal static void Update()
		{
			foreach (Tweener tweener in tweens.ToArray())
			{
				if (tweener.killed) continue;
				if (tweener.target is Object o && o == null) { Kill(tweener); continue; }
				bool unscaled = tweener.parms.updateType == UpdateType.TimeScaleIndependentUpdate;
				if (tweener.Step(unscaled ? Time.unscaledDeltaTime : Time.deltaTime) && !tweener.killed)
				{
					Kill(tweener);
					if (tweener.parms.onComplete != null) tweener.parms.onComplete();
				}
			}
		}
	}

	class TweenRunner : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update();
		}
	}
}
