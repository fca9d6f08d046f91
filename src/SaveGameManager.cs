/*
 * Awake loads save.json from persistentDataPath when it exists, or else keeps a default SaveData.
 * Nothing writes the file until SaveGameData serialises the whole object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public class SaveData {
	public int lastLevel;
	public bool evilDefeated;
	public bool friendSaved;
	public List<PuzzlePieceID> collectedPuzzlePieces = new List<PuzzlePieceID>();
	/// <summary>
	/// The player's selected drawing of each type.
	/// </summary>
	public Dictionary<DrawingType, DrawingData> selectedDrawings = new Dictionary<DrawingType, DrawingData>();
}

/// <summary>
/// Keeps the save game in a file under Application.persistentDataPath.
/// </summary>
public class SaveGameManager : MonoBehaviour {
	public static SaveGameManager instance;
	
	public SaveData saveData = new SaveData();
	
	/// <summary>
	/// Without IncludeFields, System.Text.Json skips public fields, and every type here has only
	/// fields.
	/// </summary>
	private static JsonSerializerOptions _options = new JsonSerializerOptions{ IncludeFields = true };
	
	private string path{
		get{ return Path.Combine(Application.persistentDataPath, "save.json"); }
	}
	
	void Awake(){
		instance = this;
		if(File.Exists(path))
			saveData = JsonSerializer.Deserialize<SaveData>(File.ReadAllText(path), _options);
	}
	
	public bool GetSelectedData(out DrawingData data, DrawingType type){
		// When the type is missing, this returns false and data is default.
		return saveData.selectedDrawings.TryGetValue(type, out data);
	}
	
	public void SaveGameData(){
		File.WriteAllText(path, JsonSerializer.Serialize(saveData, _options));
	}
}
