// Plays the engine's part for one small level: its scene, the user's strokes and the level's messages.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using static System.Console;

Application.persistentDataPath = Directory.CreateTempSubdirectory("example").FullName;
// The level name is printed at the end, so a LoadLevel call during the run shows up as a change
// away from Level9.
Application.loadedLevelName = "Level9";

// The camera is created first because Drawing.Awake reads MainCamera.instance, which MainCamera
// sets in its Awake.
var cam = Obj("camera", 0, 0);
cam.transform.position = new Vector3(0, 0, -10);
cam.AddComponent<Camera>();
cam.AddComponent<MainCamera>();

var dm = Obj("drawingManager", 0, 0).AddComponent<DrawingManager>();
dm.leaves = Obj("leaves", 0, 0);
dm.iceSteamObject = Obj("steam", 0, 0);
dm.IceFreezeSound = new AudioClip();

var liquids = Obj("liquids", 0, 0).AddComponent<Liquids>();
// Water spans x -4 to -2 and ink spans x 2 to 4, both at y -2.5 to -1.5, so the ice stroke below
// crosses both.
liquids.water = new Collider[]{ Box("water", -3, -2, 2, 1) };
liquids.ink = new Collider[]{ Box("ink", 3, -2, 2, 1) };

// The saved stickman: head first, then body, arms, legs.
var save = Obj("save", 0, 0).AddComponent<SaveGameManager>();
var lines = new List<LineData>();
// Each array holds x, y pairs for one line. The head is a closed 1 by 1 square whose fifth point
// repeats the first, spanning x -0.5 to 0.5.
foreach(float[] p in new[]{ new[]{ -.5f, 1.5f, .5f, 1.5f, .5f, 2.5f, -.5f, 2.5f, -.5f, 1.5f }, new[]{ 0, 1.5f, 0, .3f },
	new[]{ -.8f, 1.1f, .8f, 1.1f }, new[]{ -.5f, -.8f, 0, .3f, .5f, -.8f } }){
	var l = new LineData{ points = new List<Vector3Data>(), zIndex = lines.Count, color = new Vector4Data(0, 0, 1, 1), thickness = .25f };
	for(int i = 0; i < p.Length; i += 2)
		l.points.Add(new Vector3(p[i], p[i + 1], 0).ToVector3Data());
	lines.Add(l);
}
// Stickman.Start reads this entry through GetSelectedData, so the player and the friend both load
// this drawing.
save.saveData.selectedDrawings[DrawingType.Stickman] = new DrawingData{ name = "me", type = DrawingType.Stickman, lines = lines };

Obj("messenger", 0, 0).AddComponent<Messenger>();
var cut = Obj("cutscenes", 0, 0);
cut.AddComponent<CutsceneController>();
// Kept inactive until CutsceneController.StartCutscene finds it by this name and activates it; the
// possession line prints its activeSelf.
var returnScene = Hidden(cut, "FriendsReturnCutscene");
Obj("screen", 0, 0).AddComponent<GameScreen>();

var pg = Obj("player", 2, 0);
var pc = pg.AddComponent<CapsuleCollider>();
pg.AddComponent<Rigidbody>();
var player = pg.AddComponent<Player>();
player.capsuleCollider = pc;

var fg = Obj("friend", -2, 0);
var fc = fg.AddComponent<CapsuleCollider>();
fg.AddComponent<Rigidbody>();
var fa = fg.AddComponent<AudioSource>();
var friend = fg.AddComponent<EvilFriend>();
friend.capsuleCollider = fc;
friend.audioSource = fa;
friend.possessionSound = Hidden(fg, "possessionSound").gameObject.AddComponent<AudioSource>();
friend.evilEyeRight = Hidden(fg, "eyeRight");
friend.evilEyeLeft = Hidden(fg, "eyeLeft");
friend.evilHandRight = Hidden(fg, "handRight");
friend.evilHandLeft = Hidden(fg, "handLeft");
friend.evilBodyBack = Hidden(fg, "bodyBack");
friend.evilTransformTime = 2;
friend.makeEvil = true;
friend.initialState = "Idle";
friend.wings = Hidden(fg, "wings").gameObject;
friend.wings.AddComponent<Animator>();
friend.flyPoints = new[]{ Obj("fly1", -2, 3).transform, Obj("fly2", 0, 4).transform };
friend.deathSound = friend.dropSound = new AudioClip();

var tree = Obj("tree", 0, 2);
tree.tag = "TreeBody";
// The trunk's box spans x -1.5 to 1.5 and y 0 to 4. With trunkTolerance 0.25, its band reaches
// 0.25 × 1.5 = 0.375 either side of the centre.
var trunk = Box("trunk", 0, 2, 3, 4).gameObject;
trunk.layer = LayerConstants.Trees;
trunk.transform.parent = tree.transform;
var tb = trunk.AddComponent<TreeBehavior>();
// Lowered from the default of 10 so that the short zigzag below can be enough.
tb.leafLengthNeeded = 2;

// Lies on the ice stroke's path between the water and the ink, at x -0.5 to 0.5.
var iceable = Box("iceable", 0, -2, 1, 1).gameObject.AddComponent<IceableBounds>();

dm.currentDrawing = Obj("leaf", 0, 0).AddComponent<LeafDrawing>();
// The first frame runs the components' Start, so both stickmen load their drawing before the
// friend is printed.
Frames(1);
WriteLine($"friend: evil {friend.evil}, head width {friend.stickman.head.width:F2}, anim {friend.anim.state}");

// Leaves zigzag over the lower trunk.
Stroke(-.3f, .8f, .3f, 1, -.3f, 1.2f, .3f, 1.4f, -.3f, 1.6f, .3f, 1.8f);
Frames(3);
WriteLine($"tree: leafLength {tb.leafLength:F2}, leavesOnTrunk {tb.leavesOnTrunk}, glow {tb.glow:F2}");

// Ice across the water, the iceable and the ink.
var ice = Obj("ice", 0, 0).AddComponent<IceDrawing>();
dm.currentDrawing = ice;
// 19 points from x -4.5 to 4.5 in steps of 0.5, along y -2.
Stroke(Enumerable.Range(0, 19).SelectMany(i => new[]{ i * .5f - 4.5f, -2 }).ToArray());
// ice still refers to the finished drawing after the manager has swapped in a new ice drawing.
int Steam() => Object.FindObjectsOfType<Transform>().Count(t => t.name == "steam" && t.parent == ice.transform);
WriteLine($"ice: iceable iced {iceable.iced}, water lines {ice.GetDrawingData().lines.Count}, steam {Steam()}");
// 20 frames of 0.1 s each are the two seconds printed next.
Frames(20);
WriteLine($"ice after 2s: lines {ice.lines.Count}, steam {Steam()}");

var key = Obj("key", 0, 0).AddComponent<KeyDrawing>();
dm.currentDrawing = key;
Stroke(-1, 3, 0, 3, 1, 3, 1, 2.5f);
WriteLine($"key: colour {key.lines[0].material.color}, next drawing \"{dm.currentDrawing.name}\"");

// Reaches only listeners subscribed on the friend channel; the sender is null.
Messenger.instance.Publish("friend", new Message(null, "fly"));
Frames(30);
WriteLine($"fly: friend at {fg.transform.position}");

friend.PossessPlayer();
Frames(60);
WriteLine($"possessed: player health {player.health:F3}, evil {player.evil}, cutscene {returnScene.gameObject.activeSelf}, level {Application.loadedLevelName}");

friend.endPossessionTrigger = true;
Frames(90);
var d = save.saveData;
WriteLine($"save: lastLevel {d.lastLevel}, evilDefeated {d.evilDefeated}, friendSaved {d.friendSaved}");
WriteLine($"end: achievements [{string.Join(", ", AchievementService.instance.earned)}], level {Application.loadedLevelName}, levels completed {AnalyticsService.instance.levelsCompleted}");

// Each frame advances a fixed 0.1 s, so n frames are n / 10 seconds.
static void Frames(int n) { for(int i = 0; i < n; i++) PlayerLoop.RunFrame(0.1f); }

// The mouse through world points (x, y pairs), a frame each, then let go.
static void Stroke(params float[] xy) {
	// One frame per point with the button held, so DrawingManager takes each point as new input.
	for(int i = 0; i < xy.Length; i += 2){
		// 60 pixels per world unit, centred on screen point (400, 300): world (-0.3, 0.8) becomes
		// (382, 348).
		Input.mousePosition = new Vector3(400 + xy[i] * 60, 300 + xy[i + 1] * 60, 0);
		Input.mouseButtons[0] = true;
		Frames(1);
	}
	// This release frame is what makes DrawingManager complete the drawing and swap in a new one
	// of the same type.
	Input.mouseButtons[0] = false;
	Frames(1);
}

static GameObject Obj(string name, float x, float y) {
	var g = new GameObject(name);
	g.transform.position = new Vector3(x, y, 0);
	return g;
}

static BoxCollider Box(string name, float x, float y, float w, float h) {
	var b = Obj(name, x, y).AddComponent<BoxCollider>();
	b.size = new Vector3(w, h, 1);
	return b;
}

// The Transform is returned so callers can assign it straight to Transform fields.
static Transform Hidden(GameObject parent, string name) {
	var g = new GameObject(name);
	g.transform.parent = parent.transform;
	g.SetActive(false);
	return g.transform;
}
