using UnityEngine;

/// <summary>
/// A stickman of the level, shown by a stickman drawing.
/// </summary>
public class Stickman : MonoBehaviour {
	public StickmanType stickmanType;
	public CapsuleCollider capsuleCollider;
	public AudioSource audioSource;
	public GameObject speechBubble;
	public bool yWalking;
	
	protected StickmanDrawing _stickmanDrawing;
	protected Animator _anim;
	
	public StickmanDrawing stickman{
		get{ return _stickmanDrawing; }
	}
	
	public Animator anim{
		get{ return _anim; }
	}
	
	/// <summary>
	/// Takes the player's selected stickman drawing.
	/// </summary>
	public virtual void Start(){
		DrawingData data;
		if(SaveGameManager.instance.GetSelectedData(out data, DrawingType.Stickman)){
			StickmanDrawing drawing = new GameObject("stickman").AddComponent<StickmanDrawing>();
			drawing.LoadDrawing(data);
			SetStickmanDrawing(drawing);
		}
	}
	
	public virtual void SetStickmanDrawing(StickmanDrawing stickman){
		_stickmanDrawing = stickman;
		stickman.transform.parent = transform;
		stickman.transform.localPosition = Vector3.zero;
		AdaptToStickman();
	}
	
	/// <summary>
	/// Fits the capsule to the drawing.
	/// </summary>
	public virtual void AdaptToStickman(){
		Bounds b = _stickmanDrawing.bounds;
		capsuleCollider.center = b.center;
		capsuleCollider.height = b.size.y;
		capsuleCollider.radius = b.extents.x;
	}
	
	public virtual void SetYWalking(bool on){
		yWalking = on;
	}
}
