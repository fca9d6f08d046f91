/*
 * Draws leaves that attach to trees. GetNewPoint projects the pointer onto Trees-layer box
 * colliders, choosing the hit closest to its collider's center relative to the x extent, and
 * prefers the collider already in use. Whenever the pointer reaches a different parent object or
 * leaves the trees, it ends the current line and starts a new one from the previous point. Each
 * finished line records that parent as its interaction object. Complete keeps the lines on tree
 * bodies whose trunk was touched, adds their length to the tree and builds a canopy mesh when
 * needed; other lines decay after any interactable reacts.
 */
using UnityEngine;

using System.Collections.Generic;

public class LeafDrawing : WorldDrawing
{
	[HideInInspector]
	public GameObject leafContainer;

	/// <summary>
	/// Object the current line belongs to: a tree collider's parent, or leafContainer when off the
	/// trees; a change of it splits the stroke.
	/// </summary>
	private GameObject _lineParent;
	protected Collider _lastCollider;
	/// <summary>
	/// True while the latest point landed on a tree, so leaving the trees triggers exactly one
	/// split.
	/// </summary>
	private bool _lineHasParent;

	/// <summary>
	/// Trees whose trunk was touched during this stroke; Complete runs their glow check and clears
	/// the list.
	/// </summary>
	public List<TreeBehavior> treesToCheck = new List<TreeBehavior>();

	private Mesh canopy;
	private Material canopyMaterial;
	/// <summary>
	/// Tree hit points are moved 0.2 toward negative z before use.
	/// </summary>
	private float canopyOffset = 0.2f;

	private Color _decayColor;

	public LeafDrawing() : base() { }

	public override void Awake()
	{
		base.Awake();

		drawingType = DrawingType.Leaf;

		_lineColor = new Color32(136, 200, 18, 255);

		thickness = 0.5f;

		leafContainer = DrawingManager.instance.leaves;

		// Mask for the fallback raycast, which ignores tree colliders; tree hits come from the
		// separate Trees raycast.
		_layerMask =  ~(LayerMaskConstants.NGUI | LayerMaskConstants.IgnoreRaycast | LayerMaskConstants.Trees | LayerMaskConstants.Stickman);

		_lineParent = gameObject;

		splitMode = DrawingSplitMode.ByInteractable;

		canopyMaterial = new Material(_lineShader);
		canopyMaterial.color = new Color32(182, 255, 0, 255);

		_decayColor = EpicColors.Green;
		_decayColor.a = 0.5f;

		_lineMeshType = LineMeshType.XYZ;
	}

	public override void UpdateLines()
	{
		// Once built, the canopy mesh is submitted every frame before the lines.
		if(canopy)
		{
            Graphics.DrawMesh(canopy, transform.localToWorldMatrix, canopyMaterial, gameObject.layer);
		}

		base.UpdateLines();
	}

	public override bool GetNewPoint()
	{
		RaycastHit[] hits = Physics.RaycastAll(mainCamera.ScreenPointToRay(Input.mousePosition), 10000f, LayerMaskConstants.Trees);

		if(hits.Length > 0)
		{
			float minRatio = 1f;
			int minIndex = -1;

			int lastIndex = -1;
			float lastRatio = 0f;

			for(int i = 0; i < hits.Length; ++i)
			{
				BoxCollider col = hits[i].collider as BoxCollider;

				if(col == _lastCollider)
				{
					lastIndex = i;
					lastRatio = DrawingUtilities.DistanceSquared(col.bounds.center, hits[i].point) / Mathf.Pow(col.bounds.extents.x, 2f);
				}

				// Each hit is scored by its squared distance from the bounds center divided by the
				// squared x extent; only scores under 1 can be chosen.
				float d = DrawingUtilities.DistanceSquared(col.bounds.center, hits[i].point);
				float r = Mathf.Pow(col.bounds.extents.x, 2f);

				if(d / r < minRatio)
				{
					minRatio = d / r;
					minIndex = i;
				}
			}

			if(minIndex != -1)
			{
				RaycastHit hit;
				// The current collider is kept unless the best score is under half of its own.
				// With a last score of 0.6, a best of 0.4 stays (0.8 ≥ 0.6) and a best of 0.2
				// switches (0.4 < 0.6).
				if(lastIndex != -1 && minRatio * 2 >= lastRatio)
				{
					hit = hits[lastIndex];
				}
				else
				{
					hit = hits[minIndex];
				}

				_inputPoint = hit.point;
				_inputPoint.z -= canopyOffset;

				if(_lastCollider != hit.collider)
				{
					_lastCollider = hit.collider;
				}

				// Moving to a collider under another parent ends the current line and starts a new
				// one at the previous point, so the stroke stays connected.
				if(_lineParent != _lastCollider.gameObject.transform.parent.gameObject)
				{
					if(_lastInputPoint != null)
					{
						Vector3 nonNullLast = _lastInputPoint ?? default(Vector3);
						
						CompleteCurrentLine();
						CreateNewLine(true);

						// When the depths differ, the previous point is slid along its camera ray
						// onto the plane z = _inputPoint.z, which keeps its screen position while
						// the new segment lies at one depth.
						if(Mathf.Abs(nonNullLast.z - _inputPoint.z) > 0.01f)
						{
							Ray r = mainCamera.ScreenPointToRay(mainCamera.WorldToScreenPoint(nonNullLast));
							
							Plane p = new Plane(new Vector3(0f, 0f, _inputPoint.z), new Vector3(1, 0f, _inputPoint.z), new Vector3(0f, 1, _inputPoint.z));
							float enter;
							if(p.Raycast(r, out enter))
							{
								nonNullLast = r.GetPoint(enter);
							}
						}

						_currentLine.AddSinglePoint(nonNullLast);
						_currentLine.AddSegment(nonNullLast, _inputPoint);
					}

					_lineParent = _lastCollider.gameObject.transform.parent.gameObject;
				}

                _lineHasParent = true;

                TreeBehavior tree = hit.collider.gameObject.GetComponent<TreeBehavior>();
                if (tree)
                {
                    float minX = hit.collider.bounds.center.x - hit.collider.bounds.extents.x * tree.trunkTolerance;
                    float maxX = hit.collider.bounds.center.x + hit.collider.bounds.extents.x * tree.trunkTolerance;

                    // A hit in the lower half of the collider, within trunkTolerance of its center
                    // x, marks the tree as having leaves on the trunk; after that any hit on the
                    // tree qualifies, and each tree is queued once.
                    if (tree.leavesOnTrunk || (hit.point.y <= hit.collider.bounds.center.y && hit.point.x >= minX && hit.point.x <= maxX))
                    {
                        if (!treesToCheck.Contains(tree))
                        {
                            tree.leavesOnTrunk = true;
                            treesToCheck.Add(tree);
                        }
                    }
                }

                return true;
			}
		}

		RaycastHit hit2;
		if(Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit2, 10000, _layerMask))
		{
			_inputPoint = hit2.point;
		}
		else
		{
			_inputPoint = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		}

		// Leaving the trees splits the line the same way back onto leafContainer, with a looser
		// 0.5 depth threshold.
		if(_lineHasParent)
		{
			_lastCollider = null;

			if(_lineParent != leafContainer.transform.gameObject)
			{
				if(_lastInputPoint != null)
				{
					Vector3 nonNullLast = _lastInputPoint ?? default(Vector3);

					CompleteCurrentLine();
					CreateNewLine(true);
					
					if(Mathf.Abs(nonNullLast.z - _inputPoint.z) > 0.5f)
					{
						Ray r = mainCamera.ScreenPointToRay(mainCamera.WorldToScreenPoint(nonNullLast));
						
						Plane p = new Plane(new Vector3(0f, 0f, _inputPoint.z), new Vector3(1, 0f, _inputPoint.z), new Vector3(0f, 1, _inputPoint.z));
						float enter;
						if(p.Raycast(r, out enter))
						{
							nonNullLast = r.GetPoint(enter);
						}
					}
					
					_currentLine.AddSinglePoint(nonNullLast);
					_currentLine.AddSegment(nonNullLast, _inputPoint);
				}
				
				_lineParent = leafContainer.transform.gameObject;
			}

			_lineHasParent = false;
		}

		return true;
	}

	public override void CompleteCurrentLine()
	{
		if(_currentLine != null) 
		{
			// Tags the line with its parent before the base completes it, for Complete to read
			// later; with no current line nothing happens.
			_currentLine.interactionGameObject = _lineParent;
			base.CompleteCurrentLine();
		}
	}

	override public Drawing NewDrawingOfThisType() {
		LeafDrawing drawing = new GameObject().AddComponent<LeafDrawing>();
		drawing.gameObject.name = "leaf";

		return drawing;
	}

	public override void Complete()
	{
		base.Complete();

		bool needsTreeCanopy = false;
		
		foreach(Line l in lines)
		{
			// A line not on an object tagged TreeBody lets any GenericInteractable there react,
			// then decays to half-transparent green.
			if(l.interactionGameObject == null || l.interactionGameObject.tag != "TreeBody")
			{
				if(l.interactionGameObject != null)
				{
					GenericInteractable interactable = l.interactionGameObject.GetComponent<GenericInteractable>();
					if(interactable)
					{
						interactable.Interact(DrawingType.Leaf, gameObject);
					}
				}
				
				l.Die(LineDeaths.None, _decayColor, 2);
			}
			else
			{
				// On a tree body the line survives only if the tree's trunk was touched;
				// needsTreeCanopy ends up with the value read for the last surviving line.
				TreeBehavior tree = l.interactionGameObject.GetComponentInChildren<TreeBehavior>();
				if(!tree.leavesOnTrunk)
				{
					l.Die(LineDeaths.None, _decayColor, 2);
				}
				else
				{
					tree.leafLength += l.length;
					needsTreeCanopy = tree.needsCanopy;
				}
			}
		}
		
		if(needsTreeCanopy)
		{
			MakeCanopy();
		}

		foreach(TreeBehavior tree in treesToCheck)
		{
			tree.CheckForGlow(false);
		}
		treesToCheck.Clear();
	}
	
	/// <summary>
	/// Attaches the drawing to a given tree without Complete's per-line checks: every line counts
	/// toward leafLength, the glow check gets true, and the drawing is reparented beside the tree.
	/// </summary>
	public void CompleteAndAssignTree(TreeBehavior tree)
	{
		completed = true;

		FindExtents();

		tree.leavesOnTrunk = true;
		foreach(Line l in lines)
		{
			tree.leafLength += l.length;
		}

		if(tree.needsCanopy)
		{
			MakeCanopy();
		}

		tree.CheckForGlow(true);

		transform.SetParent(tree.transform.parent);
	}
	
	void MakeCanopy()
	{
		List<Vector3> allPoints = new List<Vector3>();

		foreach(Line l in lines)
		{
			foreach(Vector3 p in l.abstractPoints)
			{
				allPoints.Add(p);
			}
		}

		// The canopy is the 2D convex hull of all line points, built around the center of the
		// hull's axis-aligned bounds with a (0, 0, 0.025) offset; a hull spanning x 2 to 6 gives a
		// center x of 4.
		List<Vector3> convexHull = DrawingUtilities.ConvexHull2d(allPoints);

		Vector3 convexMin = convexHull[0];
		Vector3 convexMax = convexMin;

		foreach(Vector3 p in convexHull)
		{
			if(p.x < convexMin.x)
			{
				convexMin.x = p.x;
			}

			if(p.x > convexMax.x)
			{
				convexMax.x = p.x;
			}

			if(p.y < convexMin.y)
			{
				convexMin.y = p.y;
			}
			
			if(p.y > convexMax.y)
			{
				convexMax.y = p.y;
			}

			if(p.z < convexMin.z)
			{
				convexMin.z = p.z;
			}
			
			if(p.z > convexMax.z)
			{
				convexMax.z = p.z;
			}
		}

		Vector3 convexMid = convexMin + (convexMax - convexMin) / 2;
		
		canopy = DrawingUtilities.MeshFromPoints(convexMid, convexHull, new Vector3(0, 0, 0.025f));
		
	}

    override protected void LineFromData()
    {
        base.LineFromData();

        // A loaded line takes the drawing's parent as its parent; any TreeBehavior under that
        // parent gains the line's length and is queued for the glow check.
        _lineParent = transform.parent.gameObject;
        TreeBehavior tree = transform.parent.gameObject.GetComponentInChildren<TreeBehavior>();

        if (tree)
        {
            tree.leafLength += _currentLine.length;
            treesToCheck.Add(tree);
        }
    }
}
