using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The engine stand-in's scene is global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A small level built as its scene would hold it; each test starts on a new one. The camera at
/// z = -10 shows 60 pixels a unit, with world (0, 0) at the screen's centre.
/// </summary>
public abstract class Level {
	protected GameObject level;

	protected Level(){
		PlayerLoop.Clear();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Application.loadedLevelName = null;
		AchievementService.instance = new AchievementService();
		AnalyticsService.instance = new AnalyticsService();
		LevelManager.justUnlocked = false;
		Input.mouseButtons[0] = false;

		GameObject camera = new GameObject("camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<MainCamera>();
		camera.transform.position = new Vector3(0, 0, -10);

		level = new GameObject("level");
		level.AddComponent<DrawingManager>().leaves = new GameObject("leaves");
		DrawingManager.instance.iceSteamObject = new GameObject("steam");
		level.AddComponent<Liquids>();
		level.AddComponent<SaveGameManager>();
		level.AddComponent<Messenger>();
		level.AddComponent<CutsceneController>();
		level.AddComponent<GameScreen>();
	}

	protected static void Frames(float seconds){
		for(float t = 0; t < seconds; t += 0.05f)
			PlayerLoop.RunFrame(0.05f);
	}

	// The mouse held at a world point for one frame.
	protected static void Hold(float x, float y){
		Input.mousePosition = new Vector3(400 + x * 60, 300 + y * 60, 0);
		Input.mouseButtons[0] = true;
		PlayerLoop.RunFrame(0.05f);
	}

	protected static void Stroke(params float[] xy){
		for(int i = 0; i < xy.Length; i += 2)
			Hold(xy[i], xy[i + 1]);
		Input.mouseButtons[0] = false;
		PlayerLoop.RunFrame(0.05f);
	}

	protected static T Draw<T>() where T : Drawing, new(){
		T drawing = new GameObject().AddComponent<T>();
		DrawingManager.instance.currentDrawing = drawing;
		PlayerLoop.RunFrame(0.05f);
		return drawing;
	}

	protected static BoxCollider Box(Vector3 position, Vector3 size, int layer, GameObject parent = null){
		GameObject g = new GameObject("box"){ layer = layer };
		g.transform.parent = parent ? parent.transform : null;
		g.transform.position = position;
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}

	protected static LineData LineOf(Color c, params float[] xy){
		LineData line = new LineData{ points = new List<Vector3Data>(), color = new Vector4Data(c.r, c.g, c.b, c.a), thickness = 0.25f };
		for(int i = 0; i < xy.Length; i += 2)
			line.points.Add(new Vector3(xy[i], xy[i + 1], 0).ToVector3Data());
		return line;
	}
}
