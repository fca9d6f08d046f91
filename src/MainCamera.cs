/*
 * Sets the camera's position every frame to a rest point plus a shake. The rest point is the start
 * position, or, while following a target, the target's x and y at the rest z.
 */
using UnityEngine;

/// <summary>
/// The level's camera: follows a cinematic's target and shakes.
/// </summary>
public class MainCamera : MonoBehaviour {
	public static MainCamera instance;
	
	public bool inCutscene;
	public bool skippingCutscene;
	
	private Transform _target;
	private Vector3 _rest;
	private float _shakeAmount, _shakeTime, _shakeCounter;
	
	void Awake(){
		instance = this;
	}
	
	void Start(){
		_rest = transform.position;
	}
	
	void Update(){
		if(_target)
			_rest = new Vector3(_target.position.x, _target.position.y, _rest.z);
		
		Vector3 shake = Vector3.zero;
		if(_shakeCounter > 0){
			_shakeCounter -= Time.deltaTime;
			// A sideways sine whose size falls linearly to zero. Shake(0.5, 1) reaches an
			// amplitude of 0.25 after half a second.
			shake = Vector3.right * _shakeAmount * Mathf.Sin(Time.time * 50) * Mathf.Max(0, _shakeCounter / _shakeTime);
		}
		transform.position = _rest + shake;
	}
	
	public void StartCinematic(Transform target, float zoom, bool follow){
		inCutscene = true;
		_target = follow ? target : null;
	}
	
	public void EndCinematic(bool instant){
		inCutscene = false;
		_target = null;
	}
	
	public void Shake(float amount, float seconds){
		_shakeAmount = amount;
		_shakeTime = _shakeCounter = seconds;
	}
}
