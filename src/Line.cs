/*
 * Holds one stroke's points and rebuilds the whole ribbon mesh from them after every change:
 * adding points, completing or loading saved data. Die only records a fade, which each Update call
 * then advances until dead is set. MakeJaggy edits the built vertices directly, so any later
 * rebuild drops its offsets.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One stroke of a drawing: its points and the ribbon mesh along them.
/// </summary>
public class Line
{
	public List<Vector3> abstractPoints = new List<Vector3>();
	public Material material;
	public float thickness;
	public int zIndex;
	public bool simplified;
	public GameObject interactionGameObject;
	public Mesh mesh = new Mesh();
	public bool dead;

	private LineMeshType _meshType;
	private bool _dying;
	private Color _deathStartColor, _deathColor;
	private float _deathTime, _deathCounter;

	public Line(Shader shader, Color color, float thickness, LineMeshType meshType, Transform parent)
	{
		material = new Material(shader);
		material.color = color;
		this.thickness = thickness;
		_meshType = meshType;
	}

	/// <summary>
	/// Sums the gaps between neighbouring points: (0,0), (3,4), (3,5) gives 5 + 1 = 6, and fewer
	/// than two points give 0.
	/// </summary>
	public float length
	{
		get
		{
			float l = 0;
			for (int i = 1; i < abstractPoints.Count; ++i)
				l += Vector3.Distance(abstractPoints[i - 1], abstractPoints[i]);
			return l;
		}
	}

	public void AddSinglePoint(Vector3 point)
	{
		abstractPoints.Add(point);
		BuildMesh();
	}

	public void AddSegment(Vector3 from, Vector3 to)
	{
		abstractPoints.Add(to);
		BuildMesh();
	}

	/// <summary>
	/// Drops repeated points and builds the final mesh.
	/// </summary>
	public void Complete()
	{
		// Walking backwards keeps RemoveAt from shifting points that are still to be checked; only
		// neighbouring repeats go.
		for (int i = abstractPoints.Count - 1; i > 0; --i)
		{
			if (abstractPoints[i] == abstractPoints[i - 1])
				abstractPoints.RemoveAt(i);
		}
		simplified = true;
		BuildMesh();
	}

	public void LoadLineData(LineData data)
	{
		abstractPoints = data.points.ConvertAll(p => p.ToVector3());
		simplified = data.simplified;
		zIndex = data.zIndex;
		material.color = new Color(data.color.x, data.color.y, data.color.z, data.color.w);
		thickness = data.thickness;
		BuildMesh();
	}

	/// <summary>
	/// Moves the ribbon's edge vertices alternately in and out by amount.
	/// </summary>
	public void MakeJaggy(float amount)
	{
		Vector3[] v = mesh.vertices;
		for (int i = 0; i + 1 < v.Length; i += 2)
		{
			// Since i steps by 2, pairs 0, 2, 4… are pushed apart by amount on each side and pairs
			// 1, 3, 5… are pulled together.
			Vector3 offset = (v[i + 1] - v[i]).normalized * (i % 4 == 0 ? amount : -amount);
			v[i] -= offset;
			v[i + 1] += offset;
		}
		mesh.vertices = v;
	}

	/// <summary>
	/// Fades the line to color over seconds, then it is dead.
	/// </summary>
	public void Die(LineDeaths death, Color color, float seconds)
	{
		_dying = true;
		_deathStartColor = material.color;
		_deathColor = color;
		_deathTime = seconds;
		_deathCounter = 0;
	}

	public void Update()
	{
		if (_dying && !dead)
		{
			_deathCounter += Time.deltaTime;
			// Lerp clamps the fraction at 1, so a counter past the death time stays at the final
			// colour.
			material.color = Color.Lerp(_deathStartColor, _deathColor, _deathCounter / _deathTime);
			dead = _deathCounter >= _deathTime;
		}
	}

	// Two vertices a point, thickness apart; XYZ adds a second ribbon along z.
	private void BuildMesh()
	{
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		int n = abstractPoints.Count;

		for (int ribbon = 0; ribbon < (_meshType == LineMeshType.XYZ ? 2 : 1); ++ribbon)
		{
			for (int i = 0; i < n; ++i)
			{
				// Inner points take the direction between both neighbours; end points use the one
				// neighbour they have.
				Vector3 along = abstractPoints[i < n - 1 ? i + 1 : i] - abstractPoints[i > 0 ? i - 1 : i];
				// XY spreads across the direction in the xy plane, XZ along z, and XYZ does both:
				// xy in the first ribbon, z in the second.
				Vector3 across = ribbon == 0 && _meshType != LineMeshType.XZ ? new Vector3(-along.y, along.x, 0).normalized : Vector3.forward;
				int v = vertices.Count;
				if (i > 0)
					triangles.AddRange(new int[] { v - 2, v - 1, v, v - 1, v + 1, v });
				vertices.Add(abstractPoints[i] - across * thickness / 2);
				vertices.Add(abstractPoints[i] + across * thickness / 2);
			}
		}

		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
	}
}
