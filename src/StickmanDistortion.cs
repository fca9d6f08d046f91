using UnityEngine;

/// <summary>
/// Bends a stickman drawing as its animator plays.
/// </summary>
public class StickmanDistortion : MonoBehaviour {
	public Animator animator;
	
	void Awake(){
		animator = gameObject.AddComponent<Animator>();
	}
}
