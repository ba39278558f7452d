/*
 * Triangulate orders the vertex indices counterclockwise by signed area. It then walks three
 * consecutive remaining vertices at a time; when IsEar accepts them, it records the triangle and
 * drops the middle vertex, until only two remain. Fewer than three points give an empty array.
 * IsEar tests convexity with a cross product and emptiness with InsideTriangle. A clockwise input
 * is reversed back at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Splits a simple polygon into triangles by ear clipping. Returns indices into the points,
	/// three a triangle, wound the same way as the polygon.
	/// </summary>
	public static class Triangulator
	{
		public static int[] Triangulate(ref Vector2[] points)
		{
			List<int> indices = new List<int>();
			int n = points.Length;
			if (n < 3)
			{
				return indices.ToArray();
			}

			int[] polygon = new int[n];
			// Area is the shoelace sum. For example, (0,0),(1,0),(0,1) sums to 1 and gives 0.5, so
			// those indices keep their order.
			bool counterClockwise = Area(points) > 0.0f;
			for (int i = 0; i < n; i++)
			{
				// A clockwise polygon is walked backwards; with four points, polygon becomes
				// 3,2,1,0.
				polygon[i] = counterClockwise ? i : (n - 1) - i;
			}

			int remaining = n;
			// Each pass should clip an ear; a polygon that allows none (self-intersecting) stops.
			int guard = 2 * remaining;
			for (int v = remaining - 1; remaining > 2;)
			{
				if (guard-- <= 0)
				{
					break;
				}

				int u = v;
				if (remaining <= u)
				{
					u = 0;
				}
				v = u + 1;
				if (remaining <= v)
				{
					v = 0;
				}
				int w = v + 1;
				if (remaining <= w)
				{
					w = 0;
				}

				if (IsEar(points, u, v, w, remaining, polygon))
				{
					indices.Add(polygon[u]);
					indices.Add(polygon[v]);
					indices.Add(polygon[w]);

					// Shifting the later entries left removes polygon[v] while keeping the rest in
					// ring order.
					for (int s = v, t = v + 1; t < remaining; s++, t++)
					{
						polygon[s] = polygon[t];
					}
					remaining--;
					guard = 2 * remaining;
				}
			}

			if (!counterClockwise)
			{
				// Reversing the whole list also flips each triangle, for example (a,b,c) to
				// (c,b,a), which restores the input's winding.
				indices.Reverse();
			}
			return indices.ToArray();
		}

		private static float Area(Vector2[] points)
		{
			float area = 0.0f;
			for (int p = points.Length - 1, q = 0; q < points.Length; p = q++)
			{
				area += points[p].x * points[q].y - points[q].x * points[p].y;
			}
			return area * 0.5f;
		}

		private static bool IsEar(Vector2[] points, int u, int v, int w, int n, int[] polygon)
		{
			Vector2 a = points[polygon[u]];
			Vector2 b = points[polygon[v]];
			Vector2 c = points[polygon[w]];
			// A cross product below epsilon means a reflex or degenerate corner in
			// counterclockwise order, so it is not an ear.
			if (Mathf.Epsilon > (((b.x - a.x) * (c.y - a.y)) - ((b.y - a.y) * (c.x - a.x))))
			{
				return false;
			}

			for (int p = 0; p < n; p++)
			{
				if (p == u || p == v || p == w)
				{
					continue;
				}
				if (InsideTriangle(a, b, c, points[polygon[p]]))
				{
					return false;
				}
			}
			return true;
		}

		private static bool InsideTriangle(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
		{
			float ab = (c.x - b.x) * (p.y - b.y) - (c.y - b.y) * (p.x - b.x);
			float bc = (a.x - c.x) * (p.y - c.y) - (a.y - c.y) * (p.x - c.x);
			float ca = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
			// Points on an edge pass all three tests, so a vertex touching the candidate triangle
			// also blocks the ear.
			return ab >= 0.0f && bc >= 0.0f && ca >= 0.0f;
		}
	}
}
