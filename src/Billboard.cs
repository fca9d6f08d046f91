using UnityEngine;

/// <summary>
/// Turns to face the camera about the axes set, xRotationOffset degrees added about x.
/// </summary>
public class Billboard : MonoBehaviour {
	public bool x, y;
	public float xRotationOffset;
	/// <summary>
	/// Turns every frame, not only at start.
	/// </summary>
	public bool forceUpdate;
	
	void Start(){
		Face();
	}
	
	void Update(){
		if(forceUpdate)
			Face();
	}
	
	void Face(){
		Vector3 d = transform.position - MainCamera.instance.transform.position;
		float pitch = -Mathf.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
		float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler(x ? pitch + xRotationOffset : 0, y ? yaw : 0, 0);
	}
}
