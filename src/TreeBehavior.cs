using UnityEngine;

/// <summary>
/// A tree that leaves are drawn on; it glows once its trunk has leaves and enough of them.
/// </summary>
public class TreeBehavior : MonoBehaviour {
	/// <summary>
	/// The trunk band's half width, as a part of the collider's x extent.
	/// </summary>
	public float trunkTolerance = 0.25f;
	public bool leavesOnTrunk;
	public float leafLength;
	public float leafLengthNeeded = 10;
	public bool needsCanopy = true;
	public float glow;
	private bool _glowing;
	
	void Update(){
		if(_glowing && glow < 1)
			glow = Mathf.Min(1, glow + Time.deltaTime);
	}
	
	public void CheckForGlow(bool instant){
		if(leavesOnTrunk && leafLength >= leafLengthNeeded){
			_glowing = true;
			if(instant)
				glow = 1;
		}
	}
}
