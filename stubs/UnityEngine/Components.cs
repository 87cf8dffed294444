// Stands in for the Unity engine: camera, physics, rendering, text, particles, sound, clipboard and
// the social platform. Drawing and sound do nothing; the camera's mapping and raycasts are real.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class Camera : Component
	{
		public float orthographicSize = 5;

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		float halfWidth
		{
			get { return orthographicSize * pixelWidth / pixelHeight; }
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(p));
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x * 2 - 1) * halfWidth, c.y + (v.y * 2 - 1) * orthographicSize, c.z + v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(((w.x - c.x) / halfWidth + 1) / 2, ((w.y - c.y) / orthographicSize + 1) / 2, w.z - c.z);
		}

		public Ray ViewportPointToRay(Vector3 v)
		{
			return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, 0)), Vector3.forward);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public class Collider : Component
	{
	}

	/// <summary>A unit box scaled by its transform's localScale, centred on its position.</summary>
	public class BoxCollider : Collider
	{
		// The slab test: the distance along the ray at which it enters the box, or null.
		internal float? Hit(Ray ray)
		{
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] c = { transform.position.x, transform.position.y, transform.position.z };
			// Half extents come from this object's own localScale with no rotation, unlike Unity,
			// whose BoxCollider uses its size and center under the full world transform, parents
			// included.
			float[] h = { transform.localScale.x / 2, transform.localScale.y / 2, transform.localScale.z / 2 };
			// enter starts at 0, so a ray whose origin is inside the box hits at distance 0,
			// unlike Unity, whose raycasts do not report a collider that contains the origin.
			float enter = 0, exit = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0)
				{
					if (Math.Abs(o[i] - c[i]) > h[i])
						return null;
					continue;
				}
				float t1 = (c[i] - h[i] - o[i]) / d[i], t2 = (c[i] + h[i] - o[i]) / d[i];
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			return enter <= exit ? enter : (float?)null;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float nearest = maxDistance;
			// Only BoxColliders listed in PlayerLoop.colliders are tested, unlike Unity, which
			// tests every collider type.
			foreach (BoxCollider box in PlayerLoop.colliders)
			{
				if (box.Dead || !box.gameObject.activeInHierarchy || (layerMask & (1 << box.gameObject.layer)) == 0)
					continue;
				float? distance = box.Hit(ray);
				if (distance != null && distance <= nearest)
				{
					nearest = distance.Value;
					hitInfo.collider = box;
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class Material
	{
		public Color color = Color.white;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetColor(string property, Color value)
		{
			// Kept apart from color, so SetColor("_Color", c) does not change material.color in
			// this stub, unlike Unity, where color reads and writes that property.
			colors[property] = value;
		}
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float gravityModifier;
		public bool isStopped { get; private set; }

		public void Play()
		{
			isStopped = false;
		}

		public void Stop()
		{
			isStopped = true;
		}

		public void Emit(int count)
		{
		}
	}

	public class AudioClip
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer = string.Empty;
	}

	public class TextEditor
	{
		public GUIContent content;
		string selection = string.Empty;

		public void SelectAll()
		{
			selection = content.text;
		}

		public void Copy()
		{
			GUIUtility.systemCopyBuffer = selection;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenuAttribute : Attribute
	{
		public AddComponentMenuAttribute(string menuName)
		{
		}
	}

	public static class Social
	{
		// No player signs in on this machine, so every report is answered with false.
		static ILocalUser user = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			callback(user.authenticated);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			callback(user.authenticated);
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
	}
}
