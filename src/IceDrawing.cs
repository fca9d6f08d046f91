/*
 * Turns a freehand stroke into ice. While the stroke is drawn, any stretch whose points pass the
 * Liquids water-adjacency check is also recorded into separate, much thicker water lines. When
 * Complete runs, the water lines are roughened and a freeze sound plays. Objects with
 * IceableBounds that the stroke covers on screen are notified, and steam is spawned where the
 * stroke passes the Liquids ink check. UpdateLines then fades the stroke's color out while
 * shifting the water meshes' color, and afterwards drops the stroke lines and the steam.
 * GetDrawingData saves only the water lines, and LoadDrawing rebuilds them.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceDrawing : WorldDrawing
{
	/// <summary>
	/// Render layer passed to Graphics.DrawMesh for every water line mesh.
	/// </summary>
	public const int liquidLayer = 17;

    [HideInInspector]
    public GameObject wireContainer;
	/// <summary>
	/// Width of each water line, far wider than the 0.5 stroke thickness set in Awake; Complete
	/// also roughens water lines by a third of it (8 / 3, about 2.67).
	/// </summary>
	private float _waterLineThickness = 8f;
	private bool _waterLineStarted;
	private Line _currentWaterLine;
	/// <summary>
	/// Water lines stay here until UpdateLines sees their dead flag; _waterLinesToRemove collects
	/// them so this list is not changed while it is being iterated.
	/// </summary>
	private List<Line> _waterLines = new List<Line>();
	private List<Line> _waterLinesToRemove = new List<Line>();

	public Material waterMaterial;

	/// <summary>
	/// Seconds since the fade began, also used directly as the Lerp factor; Color.Lerp clamps it to
	/// 1, so colors reach their end values after 1 s although the fade lasts _fadeTime.
	/// </summary>
	private float _fadeCounter;
	private bool _fadingIn;
	private Color _clearColor;

	/// <summary>
	/// Minimum pointer move in screen space, measured against Input.mousePosition, before another
	/// water point is considered.
	/// </summary>
	private float _minWaterDelta = 3f;

	private List<GameObject> _destroyOnFade = new List<GameObject>();

	private float _fadeTime = 1.5f;

    private DrawingData? drawingData;

    private Color waterMaskColor = Color.blue;
    private Color iceMaskColor = new Color(0.49f, 0, 1.0f, 1.0f);

    public override void Awake()
    {
		base.Awake();

        drawingType = DrawingType.Ice;
        _lineColor = EpicColors.BlizzardBlue;
		_clearColor = _lineColor;
		_clearColor.a = 0f;

		// Stroke material whose color UpdateLines animates toward transparent after completion.
		materialOverride = new Material(Resources.Load<Shader> ("Shaders/BlackLine"));
		materialOverride.color = _lineColor;

		thickness = 0.5f;
		splitMode = DrawingSplitMode.None;
        _layerMask = LayerMaskConstants.Terrain | LayerMaskConstants.NoDraw;

		// Water meshes get their own material so their color can change independently of the
		// stroke.
		waterMaterial = new Material(Resources.Load<Shader>("Shaders/BlackLine"));
		waterMaterial.color = waterMaskColor;

		// Drawn on top while in progress; Complete moves the object to the Default layer.
		gameObject.layer = LayerConstants.DrawOnTop;
    }

    override public Drawing NewDrawingOfThisType() {
        IceDrawing drawing = new GameObject().AddComponent<IceDrawing>();
        drawing.gameObject.name = "ice";

        return drawing;
    }

	public override void DrawNewLine()
	{
		if(Liquids.instance)
		{
			// A water point is only sampled when there is no previous screen input or the pointer
			// moved at least 3 units on screen, so a 2-pixel move is ignored.
			if(!_lastScreenInput.HasValue || Vector2.Distance(Input.mousePosition, _lastScreenInput.Value) >= _minWaterDelta)
			{
				if(Liquids.instance.IsAdjacentToWater(transform.TransformPoint(_inputPoint), 0.25f))
				{
					// The first qualifying point starts the water line with a lone point. Later
					// points add a segment from the previous stroke point, even if that point was
					// not next to water.
					if(!_waterLineStarted)
					{
						CreateNewWaterLine();
						_currentWaterLine.AddSinglePoint(_inputPoint);
					}

					if(_lastInputPoint.HasValue)
					{
						_currentWaterLine.AddSegment(_lastInputPoint.Value, _inputPoint);
					}
				}
			}
		}

		// The ordinary stroke is extended whether or not a water point was added.
		base.DrawNewLine();
	}

	public void CreateNewWaterLine()
	{
		_waterLineStarted = true;
		
		// Uses the stroke's shader and color with the thick width and an XZ mesh under this
		// transform, at the current zIndex.
		_currentWaterLine = new Line(_lineShader, _lineColor, _waterLineThickness, LineMeshType.XZ, transform);
		_currentWaterLine.zIndex = _zIndex;
		
		_waterLines.Add(_currentWaterLine);
	}

    override public void CompleteCurrentLine() {
        base.CompleteCurrentLine();

		// Runs only when a water line exists; Liquids is asked to update bounds after 0.75 × 1.5 =
		// 1.125 s, before the fade ends.
		if(_currentWaterLine != null)
		{
			_currentWaterLine.Complete();
			Liquids.instance.RequestBoundsUpdate(_fadeTime * 0.75f);
		}
    }

    override public void UpdateLines() {
        if (completed) {
			if(_fadingIn)
			{
				// Example: 0.5 s in, the stroke and water colors are halfway to their targets;
				// from 1 s on they hold the targets until the counter passes 1.5.
				if(_fadeCounter < _fadeTime)
				{
					_fadeCounter += Time.deltaTime;
					materialOverride.color = Color.Lerp(_lineColor, _clearColor, _fadeCounter);
					waterMaterial.color = Color.Lerp(waterMaskColor, iceMaskColor, _fadeCounter);
				}
				else
				{
					// Fade finished: request another bounds update, drop the stroke lines and
					// destroy the steam, while the water lines remain.
					if(Liquids.instance)
					{
						Liquids.instance.RequestBoundsUpdate(0.5f);
					}

					_fadingIn = false;

					lines.Clear();
					
					for(int i = 0; i < _destroyOnFade.Count; ++i)
					{
						Destroy(_destroyOnFade[i]);
					}
					_destroyOnFade.Clear();
				}
			}

			// Graphics.DrawMesh draws only for the current frame, so each water mesh is submitted
			// every frame; dead lines are collected and removed after the loop.
			for(int i = 0; i < _waterLines.Count; ++i)
			{
				Line l = _waterLines[i];
				l.Update();

				if(l.dead)
				{
					_waterLinesToRemove.Add(l);
				}

                Graphics.DrawMesh(l.mesh, transform.localToWorldMatrix, waterMaterial, liquidLayer);
			}
			
			for(int i = 0; i < _waterLinesToRemove.Count; ++i)
			{
				_waterLines.Remove(_waterLinesToRemove[i]);
			}

			_waterLinesToRemove.Clear();
        }

		base.UpdateLines();
		
		// Flags the drawing for destruction once both the water lines and the stroke lines are
		// gone.
		destroy = _waterLines.Count <= 0 && lines.Count <= 0;
    }

    override public void Complete() {
        base.Complete();

        // Called for its side effect of stamping lastModified; the returned data is not kept.
        GetDrawingData();

        gameObject.layer = LayerConstants.Default;

        foreach (Line l in _waterLines)
        {
            l.MakeJaggy(_waterLineThickness / 3f);
        }

		if(_waterLines.Count > 0)
		{
			AudioSource.PlayClipAtPoint(DrawingManager.instance.IceFreezeSound, transform.position);
		}

		// Starts the fade that UpdateLines advances on later frames.
		_fadingIn = true;
		_fadeCounter = 0;

        // Both checks read the stroke lines, so they must run before the fade clears them.
        CheckIceables();
		CheckForSteam();
    }

	public void CheckForSteam()
	{
		bool allowAddition = true;
		Vector3 lastAdded = Vector3.zero;

		if(Liquids.instance)
		{
			foreach(Line l in lines)
			{
				for(int i = 0; i < l.abstractPoints.Count; ++i)
				{
					Vector3 v = l.abstractPoints[i];
					// The first ink point always spawns steam; after that a point must be more
					// than 2 units from the last spawn, a spacing that carries across lines. For
					// example, ink points 1.5 apart get steam at every second point.
					if(allowAddition || Vector3.Distance(v, lastAdded) > 2f)
					{
						if(Liquids.instance.IsInk(v, 0.7f))
						{
							allowAddition = false;
							
							GameObject steam = Instantiate(DrawingManager.instance.iceSteamObject);
							// Parented to this drawing and listed in _destroyOnFade, so it is
							// removed together with the faded stroke.
							steam.transform.parent = transform;
							steam.transform.position = v;
							_destroyOnFade.Add(steam);
							
							lastAdded = v;
						}
					}
				}
			}
		}
	}

    public void CheckIceables()
    {
        IceableBounds[] iceableBounds = FindObjectsOfType<IceableBounds>();

        // Get Camera frustum planes.
        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(MainCamera.instance.camera);

        foreach (IceableBounds i in iceableBounds)
        {
            bool intersects = false;

            Bounds b;
            // IceableBounds without a collider are skipped, and those outside the camera frustum
            // are never tested.
            if (i.collider)
            {
                b = i.collider.bounds;
            }
            else
            {
                continue;
            }

            // Only test bounds that are inside the camera frustum.
            if (GeometryUtility.TestPlanesAABB(frustumPlanes, b))
            {
                foreach (Line l in lines)
                {
                    if (intersects)
                        break;

                    for (int p = 0; p < l.abstractPoints.Count; ++p)
                    {
                        Vector3 point = l.abstractPoints[p];
                        // Each stroke point is projected to the screen and cast back as a camera
                        // ray, so a hit means the stroke covers the object on screen whatever its
                        // depth.
                        Ray r = MainCamera.instance.camera.ScreenPointToRay(MainCamera.instance.camera.WorldToScreenPoint(point));

                        if (b.IntersectRay(r))
                        {
                            intersects = true;
                            // OnIced fires at most once per object; intersects also stops the
                            // remaining lines from being checked.
                            i.OnIced();
                            break;
                        }
                        
                        // Neighbouring points more than 1 unit apart also test their midpoint, so
                        // an object lying between two samples can still be hit; only that one
                        // midpoint is added.
                        if (p < l.abstractPoints.Count - 1)
                        {
                            Vector3 pNext = l.abstractPoints[p + 1];

                            if(DrawingUtilities.DistanceSquared(point, pNext) > 1f)
                            {
                                Vector3 mid = Vector3.Lerp(point, pNext, 0.5f);
                                Ray halfMid = MainCamera.instance.camera.ScreenPointToRay(MainCamera.instance.camera.WorldToScreenPoint(mid));

                                if (b.IntersectRay(halfMid))
                                {
                                    intersects = true;
                                    i.OnIced();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    override public DrawingData GetDrawingData() {
        lastModified = System.DateTime.UtcNow;

        DrawingData data = new DrawingData();

        if(lastModified != null)
        {
            data.lastModified = (System.DateTime)lastModified;
        }

        data.type = drawingType;
        data.name = name;

        data.lines = new List<LineData>();

        // Only water lines are written; the stroke lines are not part of the saved data.
        foreach (Line l in _waterLines)
        {
            LineData lData = new LineData();

            lData.points = new List<Vector3Data>();
            foreach (Vector3 p in l.abstractPoints)
            {
                lData.points.Add(p.ToVector3Data());
            }

            Color c = l.material.color;

            lData.simplified = l.simplified;
            lData.zIndex = l.zIndex;
            lData.color = new Vector4Data(c.r, c.g, c.b, c.a);

            lData.thickness = l.thickness;

            data.lines.Add(lData);
        }

        return data;
    }

    public override bool LoadDrawing(DrawingData drawingData, bool skipComplete = false)
    {
        bool success = false;

        DrawingSplitMode prevSplitMode = splitMode;
        // Split mode is forced to None while loading and restored before the single return.
        splitMode = DrawingSplitMode.None;

        if (drawingData.lines.Count > 0)
        {
            lines.Clear();
            name = drawingData.name;

            foreach (LineData lData in drawingData.lines)
            {
                // Lines with no points are skipped, so data containing only empty lines ends in
                // the warning branch.
                if (lData.points.Count <= 0)
                {
                    continue;
                }

                CreateNewWaterLine();
				_currentWaterLine.LoadLineData(lData);
                _currentWaterLine.Complete();
            }

            if (_waterLines.Count > 0)
            {
                // New content goes above the loaded lines; for example, a last zIndex of 4 gives
                // 5.
                _zIndex = _waterLines[_waterLines.Count - 1].zIndex + 1;

                // With skipComplete the caller defers Complete and, with it, the sound, fade,
                // iceable and steam effects.
                if (!skipComplete)
                {
                    Complete();
                }

                success = true;
            }
            else
            {
                Debug.LogWarning(gameObject.name + " " + gameObject.GetInstanceID() + " could not create lines from drawingData");

                completed = true;
                success = false;
            }
        }
        else
        {
            Debug.LogWarning(gameObject.name + " " + gameObject.GetInstanceID() + " attempted to load drawingData with no lines");

            completed = true;
            success = false;
        }

        splitMode = prevSplitMode;
        return success;
    }

    override public bool GetNewPoint() {
        RaycastHit hit;
        // Only the terrain and no-draw layers are tested: a no-draw hit rejects the point, and a
        // miss falls back to the camera's unprojected screen point, so input is still accepted off
        // the terrain.
        if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 10000f, _layerMask))
        {
            if(hit.collider.gameObject.layer == LayerConstants.NoDraw)
            {
                return false;
            }

            _inputPoint = hit.point;
            return true;
        }
        else
        {
            _inputPoint = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            return true;
        }
    }
}
