using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the level's cutscenes, its inactive children by name, and keeps the stickmen for the credits.
/// </summary>
public class CutsceneController : MonoBehaviour {
	public static CutsceneController instance;
	
	public Dictionary<int, Stickman> stickmen = new Dictionary<int, Stickman>();
	
	void Awake(){
		instance = this;
	}
	
	public void AddStickman(Stickman stickman, int type){
		stickmen[type] = stickman;
	}
	
	public void StartCutscene(string cutsceneName){
		Transform cutscene = transform.Find(cutsceneName);
		if(cutscene)
			cutscene.gameObject.SetActive(true);
	}
}
