using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The level's water and ink areas, as their bounds were last read.
/// </summary>
public class Liquids : MonoBehaviour {
	public static Liquids instance;
	
	public Collider[] water = new Collider[0], ink = new Collider[0];
	private Bounds[] _waterBounds, _inkBounds;
	
	void Awake(){
		instance = this;
	}
	
	void Start(){
		ReadBounds();
	}
	
	public bool IsAdjacentToWater(Vector3 point, float distance){
		return IsNear(_waterBounds, point, distance);
	}
	
	public bool IsInk(Vector3 point, float distance){
		return IsNear(_inkBounds, point, distance);
	}
	
	/// <summary>
	/// Reads the areas' bounds again after seconds.
	/// </summary>
	public void RequestBoundsUpdate(float seconds){
		StartCoroutine(UpdateBounds(seconds));
	}
	
	IEnumerator UpdateBounds(float seconds){
		yield return new WaitForSeconds(seconds);
		ReadBounds();
	}
	
	void ReadBounds(){
		_waterBounds = Array.ConvertAll(water, c => c.bounds);
		_inkBounds = Array.ConvertAll(ink, c => c.bounds);
	}
	
	// The areas are flat: only x and y count.
	bool IsNear(Bounds[] areas, Vector3 point, float distance){
		foreach(Bounds b in areas){
			if(b.SqrDistance(new Vector3(point.x, point.y, b.center.z)) <= distance * distance)
				return true;
		}
		return false;
	}
}
