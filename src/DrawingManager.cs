using UnityEngine;

/// <summary>
/// Feeds the mouse to the current drawing and, once a stroke is released, takes a new drawing of
/// the same type.
/// </summary>
public class DrawingManager : MonoBehaviour {
	public static DrawingManager instance;
	
	public Drawing currentDrawing;
	/// <summary>
	/// The container of free leaves.
	/// </summary>
	public GameObject leaves;
	public AudioClip IceFreezeSound;
	public GameObject iceSteamObject;
	
	private bool _stroke;
	
	void Awake(){
		instance = this;
	}
	
	void Update(){
		if(!currentDrawing)
			return;
		
		if(Input.GetMouseButton(0)){
			if(currentDrawing.GetNewPoint()){
				currentDrawing.DrawNewLine();
				_stroke = true;
			}
		}else if(_stroke){
			_stroke = false;
			currentDrawing.Complete();
			currentDrawing = currentDrawing.NewDrawingOfThisType();
		}
	}
	
	/// <summary>
	/// A friend set to be evil turns evil once it has its stickman.
	/// </summary>
	public void TrySetEvilFriend(EvilFriend friend){
		if(friend.makeEvil && friend.stickman){
			friend.MakeEvil();
		}
	}
}
