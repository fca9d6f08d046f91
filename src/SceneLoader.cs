/*
 * Loads a scene by passing its name to Application.LoadLevel.
 */
using UnityEngine;

public static class SceneLoader {
	public static void Load(string scene){
		Application.LoadLevel(scene);
	}
}
