/*
 * The shapes a drawing is saved in, as public fields for SaveGameManager's JSON with
 * IncludeFields. Vector3Data and Vector4Data mirror Unity vectors; the extensions convert Vector3
 * both ways. DrawingData is a struct, but its copies share one lines list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A drawing as it is saved.
/// </summary>
public struct DrawingData
{
	public DateTime lastModified;
	public DrawingType type;
	public string name;
	public List<LineData> lines;
}

public class LineData
{
	public List<Vector3Data> points;
	public bool simplified;
	public int zIndex;
	/// <summary>
	/// Drawing.GetDrawingData stores r, g, b, a in x, y, z, w.
	/// </summary>
	public Vector4Data color;
	public float thickness;
}

public struct Vector3Data
{
	public float x, y, z;
}

public struct Vector4Data
{
	public float x, y, z, w;

	public Vector4Data(float x, float y, float z, float w)
	{
		this.x = x; this.y = y; this.z = z; this.w = w;
	}
}

public static class Vector3DataExtensions
{
	public static Vector3Data ToVector3Data(this Vector3 v)
	{
		return new Vector3Data { x = v.x, y = v.y, z = v.z };
	}

	public static Vector3 ToVector3(this Vector3Data v)
	{
		return new Vector3(v.x, v.y, v.z);
	}
}
