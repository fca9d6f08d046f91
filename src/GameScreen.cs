using UnityEngine;
using System.Collections;

/// <summary>
/// The screen over the level: its white flash.
/// </summary>
public class GameScreen : MonoBehaviour {
	public static GameScreen instance;
	
	public float flashAlpha;
	
	void Awake(){
		instance = this;
	}
	
	/// <summary>
	/// Fades to white at fadeInSpeed a second, holds it for holdTime and fades back at fadeOutSpeed.
	/// </summary>
	public void WhiteFlash(float holdTime, float fadeInSpeed, float fadeOutSpeed){
		StartCoroutine(Flash(holdTime, fadeInSpeed, fadeOutSpeed));
	}
	
	IEnumerator Flash(float holdTime, float fadeInSpeed, float fadeOutSpeed){
		while(flashAlpha < 1){
			flashAlpha = Mathf.Min(1, flashAlpha + Time.deltaTime * fadeInSpeed);
			yield return null;
		}
		yield return new WaitForSeconds(holdTime);
		while(flashAlpha > 0){
			flashAlpha = Mathf.Max(0, flashAlpha - Time.deltaTime * fadeOutSpeed);
			yield return null;
		}
	}
}
