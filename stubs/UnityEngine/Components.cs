// Stand-in for the Unity engine: Camera, BoxCollider, SpriteRenderer and AudioSource.
using System;

namespace UnityEngine
{
	/// <summary>Orthographic only, looking along +z over the whole screen.</summary>
	public sealed class Camera : Behaviour
	{
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public float orthographicSize { get; set; } = 5f;

		public Ray ScreenPointToRay(Vector3 pos)
		{
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			Vector3 c = transform.position;
			return new Ray(new Vector3(c.x + (pos.x / Screen.width * 2f - 1f) * w, c.y + (pos.y / Screen.height * 2f - 1f) * h, c.z + 0.3f), Vector3.forward);
		}

		/// <summary>The stand-in's own use is the host's: where a world point shows on the screen.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / w + 1f) * 0.5f * Screen.width, ((p.y - c.y) / h + 1f) * 0.5f * Screen.height, p.z - c.z);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>Against the box scaled by lossyScale (rotation is not applied).</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.position;
			Vector3 e = Vector3.Scale(size, s) * 0.5f;
			float tmin = 0f, tmax = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = c[i] - Math.Abs(e[i]), hi = c[i] + Math.Abs(e[i]);
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
						return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax)
					return false;
			}
			hitInfo = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin };
			return true;
		}
	}

	public sealed class SpriteRenderer : Component
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	/// <summary>Plays nothing aloud: isPlaying holds for the clip's length of game time after Play, unless paused
	/// or stopped (or looping).</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		[NonSerialized] bool playing, paused;
		[NonSerialized] double startedAt, pausedAt;

		public bool isPlaying { get { return playing && !paused && clip != null && (loop || Time.now - startedAt < clip.length); } }

		/// <summary>Resumes a paused clip, else starts it from the beginning.</summary>
		public void Play()
		{
			if (clip == null)
				return;
			startedAt = Time.now - (paused ? pausedAt : 0);
			playing = true;
			paused = false;
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			pausedAt = Time.now - startedAt;
			paused = true;
		}

		public void Stop()
		{
			playing = paused = false;
		}
	}
}
