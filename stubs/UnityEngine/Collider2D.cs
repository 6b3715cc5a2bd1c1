// Stand-in for the game engine: not the engine itself. 2D colliders answer hit tests in world space
// (the transform's position, rotation and scale applied to their shape); there is no physics.
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		/// <summary>Whether a world point lies inside the shape.</summary>
		public bool OverlapPoint(Vector2 point) { return Overlaps(point); }

		internal virtual bool Overlaps(Vector2 point)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * ((Vector3)point - transform.position);
			Vector3 scale = transform.lossyScale;
			if (scale.x == 0f || scale.y == 0f) return false;
			return ContainsLocal(new Vector2(local.x / scale.x, local.y / scale.y) - offset);
		}

		/// <summary>The box around the shape in world space.</summary>
		public Bounds bounds
		{
			get
			{
				Vector2[] corners = LocalOutline();
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f), max = new Vector3(float.MinValue, float.MinValue, 0f);
				foreach (Vector2 corner in corners)
				{
					Vector3 p = ToWorld(corner + offset);
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), 0f);
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), 0f);
				}
				if (corners.Length == 0) min = max = ToWorld(offset);
				Vector3 center = (min + max) * 0.5f;
				center.z = transform.position.z;
				return new Bounds(center, max - min);
			}
		}

		internal Vector3 ToWorld(Vector2 local)
		{
			return transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, local);
		}

		// In the collider's own space, offset taken off.
		internal virtual bool ContainsLocal(Vector2 p) { return false; }
		internal virtual Vector2[] LocalOutline() { return new Vector2[0]; }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		internal override bool ContainsLocal(Vector2 p)
		{
			return Math.Abs(p.x) < size.x * 0.5f && Math.Abs(p.y) < size.y * 0.5f;
		}

		internal override Vector2[] LocalOutline()
		{
			float x = size.x * 0.5f, y = size.y * 0.5f;
			return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
		}
	}

	/// <summary>The circle stays round: its radius scales with the larger of the x and y scale.</summary>
	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			}
		}

		internal override bool Overlaps(Vector2 point)
		{
			return Vector2.Distance(point, ToWorld(offset)) <= WorldRadius;
		}

		internal override Vector2[] LocalOutline()
		{
			Vector3 s = transform.lossyScale;
			float rx = s.x == 0f ? 0f : WorldRadius / Math.Abs(s.x), ry = s.y == 0f ? 0f : WorldRadius / Math.Abs(s.y);
			return new[] { new Vector2(-rx, -ry), new Vector2(rx, ry) };
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		// Even-odd rule.
		internal override bool ContainsLocal(Vector2 p)
		{
			Vector2[] poly = points;
			if (poly == null) return false;
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
			{
				if ((poly[i].y > p.y) != (poly[j].y > p.y)
					&& p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
					inside = !inside;
			}
			return inside;
		}

		internal override Vector2[] LocalOutline() { return points ?? new Vector2[0]; }
	}
}
