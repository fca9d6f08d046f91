using UnityEngine;

/// <summary>
/// An object that ice freezes where a stroke crosses its collider.
/// </summary>
public class IceableBounds : MonoBehaviour {
	public bool iced;
	
	public void OnIced(){
		iced = true;
	}
}
