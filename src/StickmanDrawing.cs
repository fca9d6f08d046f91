/*
 * A stickman drawing whose Awake adds the distortion and the combined mesh and creates five empty
 * child anchors. Complete first runs the base to set bounds, then places the anchors in local
 * space: eyes inside the head's box, hands at the sides at mid-height, and the centre. A drawing
 * with no lines leaves its anchors at the origin and head unset.
 */
using UnityEngine;

/// <summary>
/// A drawn stickman. Its first line is the head; on completion, objects are placed on its eyes,
/// hands and centre.
/// </summary>
public class StickmanDrawing : Drawing {
	public StickmanDistortion distortion;
	public CombinedMesh combinedMesh;
	public Rect head;
	public GameObject leftEyeWorld, rightEyeWorld, leftHandWorld, rightHandWorld, centerWorld;
	
	public override void Awake(){
		base.Awake();
		drawingType = DrawingType.Stickman;
		distortion = gameObject.AddComponent<StickmanDistortion>();
		combinedMesh = new CombinedMesh(this);
		leftEyeWorld = Anchor("leftEye");
		rightEyeWorld = Anchor("rightEye");
		leftHandWorld = Anchor("leftHand");
		rightHandWorld = Anchor("rightHand");
		centerWorld = Anchor("center");
	}
	
	GameObject Anchor(string anchorName){
		GameObject anchor = new GameObject(anchorName);
		anchor.transform.parent = transform;
		return anchor;
	}
	
	public override void Complete(){
		base.Complete();
		if(lines.Count == 0)
			return;
		
		// Starting at the head's first point keeps the origin out of its box.
		Bounds h = new Bounds(lines[0].abstractPoints[0], Vector3.zero);
		foreach(Vector3 p in lines[0].abstractPoints)
			h.Encapsulate(p);
		head = new Rect(h.min.x, h.min.y, h.size.x, h.size.y);
		
		// Eyes sit halfway between the head's centre and its sides: a head spanning x -0.5 to 0.5
		// and y 1.5 to 2.5 puts them at (±0.25, 2).
		leftEyeWorld.transform.localPosition = h.center - Vector3.right * h.extents.x / 2;
		rightEyeWorld.transform.localPosition = h.center + Vector3.right * h.extents.x / 2;
		// Hands sit at the x ends of the whole drawing, at its centre height.
		leftHandWorld.transform.localPosition = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
		rightHandWorld.transform.localPosition = new Vector3(bounds.max.x, bounds.center.y, bounds.center.z);
		centerWorld.transform.localPosition = bounds.center;
	}
	
	public override Drawing NewDrawingOfThisType(){
		return new GameObject("stickman").AddComponent<StickmanDrawing>();
	}
}
