/*
 * Collects the mouse's points into Lines. DrawingManager calls GetNewPoint and DrawNewLine on each
 * held frame, then Complete on release. Every line shares the running _zIndex. Update draws every
 * line each frame and then drops dead ones. LoadDrawing rebuilds lines from DrawingData through
 * the overridable LineFromData, and GetDrawingData writes them back. bounds is only set by
 * FindExtents, which Complete calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A drawing made of lines: takes the mouse's points while drawn, then completes, draws its lines
/// each frame and is saved and loaded as DrawingData.
/// </summary>
public abstract class Drawing : MonoBehaviour
{
	public DrawingType drawingType;
	protected Color _lineColor = Color.black;
	protected Shader _lineShader;
	public Material materialOverride;
	public float thickness = 0.25f;
	public DrawingSplitMode splitMode;
	protected int _layerMask;
	protected LineMeshType _lineMeshType;

	protected Camera mainCamera;
	protected Vector3 _inputPoint;
	protected Vector3? _lastInputPoint;
	protected Vector2? _lastScreenInput;

	protected Line _currentLine;
	protected int _zIndex;
	public List<Line> lines = new List<Line>();
	public bool completed;
	public bool destroy;
	public DateTime? lastModified;
	public Bounds bounds;

	// The line being loaded, for LineFromData.
	protected LineData _lineData;
	/// <summary>
	/// Set by CreateNewLine(true) so that the next DrawNewLine skips one segment the caller already
	/// added.
	/// </summary>
	private bool _segmentAdded;

	public virtual void Awake()
	{
		mainCamera = MainCamera.instance.camera;
		_lineShader = Resources.Load<Shader>("Shaders/BlackLine");
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		UpdateLines();

		// Only a completed drawing is destroyed, so an empty one still waiting for its stroke stays.
		if (destroy && completed)
		{
			Destroy(gameObject);
		}
	}

	public virtual bool GetNewPoint()
	{
		_inputPoint = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		return true;
	}

	public virtual void DrawNewLine()
	{
		// The stroke's first point starts a line holding that single point. Each later point is
		// joined to the previous one by a segment.
		if (!_lastInputPoint.HasValue)
		{
			CreateNewLine(false);
			_currentLine.AddSinglePoint(_inputPoint);
		}
		else if (_segmentAdded)
		{
			_segmentAdded = false;
		}
		else
		{
			_currentLine.AddSegment(_lastInputPoint.Value, _inputPoint);
		}

		_lastInputPoint = _inputPoint;
		_lastScreenInput = Input.mousePosition;
	}

	/// <param name="segmentAdded">The caller adds the new line's first segment itself, so the next
	/// DrawNewLine adds none.</param>
	protected virtual void CreateNewLine(bool segmentAdded)
	{
		_currentLine = new Line(_lineShader, _lineColor, thickness, _lineMeshType, transform);
		_currentLine.zIndex = _zIndex++;
		lines.Add(_currentLine);
		_segmentAdded = segmentAdded;
	}

	public virtual void CompleteCurrentLine()
	{
		if (_currentLine != null)
		{
			_currentLine.Complete();
		}
	}

	public virtual void Complete()
	{
		CompleteCurrentLine();
		completed = true;
		FindExtents();
	}

	public virtual void FindExtents()
	{
		// bounds starts as a zero-size box at the first point, so the origin is not included. With
		// no points, bounds keeps its old value. Points (0,0) and (2,1) give centre (1, 0.5) and
		// extents (1, 0.5).
		bool first = true;
		foreach (Line l in lines)
		{
			foreach (Vector3 p in l.abstractPoints)
			{
				if (first)
					bounds = new Bounds(p, Vector3.zero);
				else
					bounds.Encapsulate(p);
				first = false;
			}
		}
	}

	public virtual void UpdateLines()
	{
		foreach (Line l in lines)
		{
			l.Update();
			// When materialOverride is set, it replaces every line's material.
			Graphics.DrawMesh(l.mesh, transform.localToWorldMatrix, materialOverride ? materialOverride : l.material, gameObject.layer);
		}

		// The dead check comes after drawing, so a line that dies in Update is still drawn that
		// frame.
		lines.RemoveAll(l => l.dead);
	}

	public virtual DrawingData GetDrawingData()
	{
		// Stamps the drawing as modified now, in UTC, even though it only reads it.
		lastModified = DateTime.UtcNow;

		DrawingData data = new DrawingData();
		data.lastModified = lastModified.Value;
		data.type = drawingType;
		data.name = name;
		data.lines = new List<LineData>();

		foreach (Line l in lines)
		{
			// The colour is read from the material, so a blackened material is saved as black.
			Color c = l.material.color;
			data.lines.Add(new LineData { points = l.abstractPoints.ConvertAll(p => p.ToVector3Data()), simplified = l.simplified,
				zIndex = l.zIndex, color = new Vector4Data(c.r, c.g, c.b, c.a), thickness = l.thickness });
		}

		return data;
	}

	public virtual bool LoadDrawing(DrawingData drawingData, bool skipComplete = false)
	{
		// The old lines are dropped before loading.
		lines.Clear();
		name = drawingData.name;

		foreach (LineData lineData in drawingData.lines)
		{
			_lineData = lineData;
			LineFromData();
			CompleteCurrentLine();
		}

		if (!skipComplete)
		{
			Complete();
		}

		// False when the data held no lines.
		return lines.Count > 0;
	}

	protected virtual void LineFromData()
	{
		CreateNewLine(false);
		_currentLine.LoadLineData(_lineData);
	}

	public abstract Drawing NewDrawingOfThisType();
}
