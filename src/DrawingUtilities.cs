using UnityEngine;
using System.Collections.Generic;

public static class DrawingUtilities
{
	public static float DistanceSquared(Vector3 a, Vector3 b)
	{
		return (a - b).sqrMagnitude;
	}

	/// <summary>
	/// The convex hull of the points in x and y, counter-clockwise (monotone chain).
	/// </summary>
	public static List<Vector3> ConvexHull2d(List<Vector3> points)
	{
		List<Vector3> sorted = new List<Vector3>(points);
		sorted.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
		if (sorted.Count < 3)
			return sorted;

		List<Vector3> hull = new List<Vector3>();
		for (int pass = 0; pass < 2; ++pass)
		{
			int start = hull.Count;
			foreach (Vector3 p in sorted)
			{
				while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
					hull.RemoveAt(hull.Count - 1);
				hull.Add(p);
			}
			hull.RemoveAt(hull.Count - 1);
			sorted.Reverse();
		}
		return hull;
	}

	private static float Cross(Vector3 o, Vector3 a, Vector3 b)
	{
		return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
	}

	/// <summary>
	/// A flat mesh fanned from center to the hull's points, with a back face depth behind it.
	/// </summary>
	public static Mesh MeshFromPoints(Vector3 center, List<Vector3> hull, Vector3 depth)
	{
		int n = hull.Count;
		Vector3[] vertices = new Vector3[(n + 1) * 2];
		List<int> triangles = new List<int>();

		for (int face = 0; face < 2; ++face)
		{
			int o = face * (n + 1);
			vertices[o] = center + depth * face;
			for (int i = 0; i < n; ++i)
			{
				vertices[o + 1 + i] = hull[i] + depth * face;
				int a = o + 1 + i, b = o + 1 + (i + 1) % n;
				triangles.AddRange(face == 0 ? new int[] { o, b, a } : new int[] { o, a, b });
			}
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles.ToArray();
		return mesh;
	}
}
