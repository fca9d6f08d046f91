/*
 * Drives the evil friend through its states in a scene with the player at x 4, fly points at (0,
 * 3) and (3, 3) and a jump target at (6, 0). The friend's evil parts start as inactive children,
 * and the player's saved stickman is a blue drawing spanning y 0 to 3. Tests act on the friend by
 * setting its flags, calling its methods or publishing on the "friend" channel, then advance time
 * in frames. They check its parts, the player's health and state, the save data and the level that
 * gets loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class EvilFriendTests : Level {
	static readonly Color blue = new Color(0, 0, 1);
	EvilFriend friend;
	Player player;
	/// <summary>
	/// Collects every message published on the "friend" channel, so a test can check what the
	/// friend announced.
	/// </summary>
	List<string> heard = new List<string>();

	public EvilFriendTests(){
		// Head first, then body and arms.
		SaveGameManager.instance.saveData.selectedDrawings[DrawingType.Stickman] = new DrawingData{ type = DrawingType.Stickman, name = "me",
			lines = new List<LineData>{ LineOf(blue, -0.5f, 2, 0.5f, 2, 0.5f, 3, -0.5f, 3, -0.5f, 2), LineOf(blue, 0, 2, 0, 0), LineOf(blue, -1, 1, 1, 1) } };
		Messenger.instance.Subscribe("friend", m => heard.Add(m.message));
		GameObject cutscene = new GameObject("FriendsReturnCutscene");
		cutscene.transform.parent = level.transform;
		// Starts inactive; the possession test expects it to be switched on later.
		cutscene.SetActive(false);

		GameObject p = new GameObject("player");
		p.transform.position = new Vector3(4, 0, 0);
		p.AddComponent<Rigidbody>();
		player = p.AddComponent<Player>();
		player.capsuleCollider = p.AddComponent<CapsuleCollider>();

		GameObject f = new GameObject("friend");
		f.AddComponent<Rigidbody>();
		f.AddComponent<InkBallShooter>();
		friend = f.AddComponent<EvilFriend>();
		friend.capsuleCollider = f.AddComponent<CapsuleCollider>();
		friend.audioSource = f.AddComponent<AudioSource>();
		friend.possessionSound = Part("sound", f).gameObject.AddComponent<AudioSource>();
		friend.speechBubble = Part("bubble", f).gameObject;
		friend.evilEyeLeft = Part("eyeLeft", f);
		friend.evilEyeRight = Part("eyeRight", f);
		friend.evilHandLeft = Part("handLeft", f);
		friend.evilHandRight = Part("handRight", f);
		friend.evilBodyBack = Part("back", f);
		friend.wings = Part("wings", f).gameObject;
		friend.wings.AddComponent<Animator>();
		friend.flyPoints = new Transform[]{ Part("fly1", null, 0, 3), Part("fly2", null, 3, 3) };
		friend.jumpTarget = Part("target", null, 6, 0);
		friend.evilTransformTime = 2;
		friend.initialState = "Idle";
	}

	/// <summary>
	/// World position is set before parenting, and parenting keeps it, so children of the friend
	/// sit at the friend's origin. Parts under the friend start inactive except the speech bubble;
	/// parentless ones stay active.
	/// </summary>
	static Transform Part(string name, GameObject parent, float x = 0, float y = 0){
		GameObject part = new GameObject(name);
		part.transform.position = new Vector3(x, y, 0);
		part.transform.parent = parent ? parent.transform : null;
		part.SetActive(parent == null || name == "bubble");
		return part.transform;
	}

	[Fact]
	public void StartTakesThePlayersStickmanAndTurnsEvil(){
		friend.makeEvil = true;
		PlayerLoop.RunFrame(0.05f);
		Assert.Equal(3, friend.stickman.lines.Count);
		Assert.Contains("stickmanset", heard);
		Assert.True(friend.evil);
		Assert.Same(friend, CutsceneController.instance.stickmen[(int)StickmanType.Friend]);
		Assert.Equal("Idle", friend.anim.state);
		Assert.NotNull(friend.GetComponent<Billboard>());
		// The stickman spans y 0 to 3, and the bubble is expected at half that height plus 3.5,
		// that is 5.
		Assert.Equal(3 / 2f + 3.5f, friend.speechBubble.transform.localPosition.y, 3);
	}

	[Fact]
	public void TurningEvilDressesTheStickmanAndShowsThePartsInTurn(){
		friend.hovering = true;
		friend.evilEyeLeft.localScale = Vector3.one * 2;
		PlayerLoop.RunFrame(0.05f);
		friend.MakeEvil();
		Assert.Equal(Color.black, friend.stickman.lines[0].material.color);
		Assert.Same(friend.stickman.leftEyeWorld.transform, friend.evilEyeLeft.parent);
		Assert.Equal("(0.40, 0.40, 0.40)", friend.evilEyeLeft.localScale.ToString());
		Assert.True(friend.wings.activeSelf);
		Assert.False(friend.capsuleCollider.enabled);
		Assert.False(friend.rigidbody.useGravity);

		// Each half second one more of these parts turns active, in this order; the right eye is
		// checked only after the last step.
		Transform[] order = { friend.evilBodyBack, friend.evilHandRight, friend.evilHandLeft, friend.evilEyeLeft };
		for(int i = 0; i < order.Length; i++){
			Frames(0.5f);
			Assert.Equal(i + 1, order.Count(t => t.gameObject.activeSelf));
		}
		Assert.True(friend.evilEyeRight.gameObject.activeSelf);
	}

	[Fact]
	public void FlyTakesOffAndFliesThroughItsPointsCarryingThePlayer(){
		PlayerLoop.RunFrame(0.05f);
		friend.PossessPlayer();
		Frames(0.5f);
		Messenger.instance.Publish("friend", new Message(this, "fly"));
		Assert.True(friend.wings.activeSelf);
		// Two seconds in, the collider is back on; half a second later it is off again, gravity is
		// off and the player rides as the friend's child.
		Frames(1.5f);
		Assert.True(friend.capsuleCollider.enabled);
		Frames(0.5f);
		Assert.False(friend.capsuleCollider.enabled);
		Assert.False(friend.rigidbody.useGravity);
		Assert.Same(friend.transform, player.transform.parent);
		Frames(1);
		// After one more second the friend is within 0.2 of the last fly point.
		Assert.True(Vector3.Distance(new Vector3(3, 3, 0), friend.transform.position) < 0.2f);

		friend.transform.position = Vector3.zero;
		MainCamera.instance.skippingCutscene = true;
		// While a cutscene is being skipped, the fly message puts the friend on the last point at
		// once, with no frames run.
		Messenger.instance.Publish("friend", new Message(this, "fly"));
		Assert.Equal(new Vector3(3, 3, 0), friend.transform.position);
	}

	[Fact]
	public void Level8JumpLeapsToTheTargetThenCreditsAndDestroyEndsTheFriend(){
		PlayerLoop.RunFrame(0.05f);
		Messenger.instance.Publish("friend", new Message(this, "level8jump"));
		Assert.True(friend.wings.activeSelf);
		player.transform.parent = friend.transform;
		friend.possessPlayer = true;
		Frames(1);
		Assert.True(friend.transform.position.y > 3);
		// Cleared first, so the assertion after the next frames sees a load made during them.
		Application.loadedLevelName = null;
		Frames(1.1f);
		Assert.Equal("Credits", Application.loadedLevelName);
		Frames(2);
		Assert.Null(player.transform.parent);
		Assert.False(player.rigidbody.isKinematic);

		Messenger.instance.Publish("friend", new Message(this, "destroy"));
		Assert.False(friend);
		// A second destroy, sent after the friend is gone, must not throw.
		Messenger.instance.Publish("friend", new Message(this, "destroy"));
	}

	[Fact]
	public void HoveringGoesUpAndDown(){
		friend.hovering = true;
		Frames(1.3f);
		// The friend rises to about 2.5 by 1.3 seconds and is back near 0 by 2.55.
		Assert.InRange(friend.transform.position.y, 2.4f, 2.7f);
		Frames(1.25f);
		Assert.InRange(friend.transform.position.y, -0.1f, 0.2f);
	}

	[Fact]
	public void WarpDropsTheStickmanAndKeepsTheEvilParts(){
		friend.makeEvil = true;
		PlayerLoop.RunFrame(0.05f);
		StickmanDrawing body = friend.stickman;
		friend.warpToPlayerTrigger = true;
		PlayerLoop.RunFrame(0.05f);
		Assert.True(friend.stickmanDropped);
		Assert.Null(body.transform.parent);
		Assert.Equal("EvilFriend", body.gameObject.tag);
		Assert.False(body.GetComponentInChildren<Animator>().enabled);
		Assert.Equal(friend.capsuleCollider.height, body.GetComponent<CapsuleCollider>().height);
		Assert.True(body.rigidbody.useGravity);
		Assert.True(friend.rigidbody.isKinematic);
		Assert.Same(friend.transform, friend.evilEyeLeft.parent);
		Assert.False(friend.GetComponent<InkBallShooter>().enabled);
	}

	[Fact]
	public void PossessionDrainsThePlayerTurnsThemEvilAndKillsThem(){
		PlayerLoop.RunFrame(0.05f);
		friend.PossessPlayer();
		Frames(0.25f);
		// After a quarter second the friend sits at the player's position, (4, 0, 0), and no level
		// has been loaded.
		Assert.Equal(player.transform.position, friend.transform.position);
		Assert.True(friend.possessionSound.gameObject.activeSelf);
		Assert.Null(Application.loadedLevelName);
		Frames(2.5f);
		Assert.InRange(player.health, 0.7f, 0.8f);
		Frames(2.6f);
		Assert.True(player.evil);
		Assert.Equal(Color.black, player.stickman.lines[0].material.color);
		Assert.True(level.transform.Find("FriendsReturnCutscene").gameObject.activeSelf);

		// During a cutscene health falls to about 0.5 within one second. Over the next ten seconds
		// outside a cutscene it climbs back to 0.7–0.8. The player dies, from evil, only after a
		// further 10.5 seconds.
		MainCamera.instance.inCutscene = true;
		Frames(1);
		Assert.InRange(player.health, 0.45f, 0.55f);
		MainCamera.instance.inCutscene = false;
		Frames(10);
		Assert.InRange(player.health, 0.7f, 0.8f);
		Assert.True(friend.possessionSound.volume > 0.6f);
		Assert.False(player.dead);
		Frames(10.5f);
		Assert.True(player.dead);
		Assert.Equal(DamageSource.Evil, player.deathSource);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EndingThePossessionFreesThePlayerAndTheFriendDies(bool allPieces){
		if(allPieces)
			SaveGameManager.instance.saveData.collectedPuzzlePieces.AddRange(System.Enum.GetValues<PuzzlePieceID>());
		friend.makeEvil = true;
		PlayerLoop.RunFrame(0.05f);
		friend.PossessPlayer();
		Frames(6);
		friend.endPossessionTrigger = true;
		PlayerLoop.RunFrame(0.05f);
		Assert.Null(Application.loadedLevelName);

		Assert.False(player.evil);
		Assert.Equal(1, player.speedMod);
		Assert.Equal(0.5f, player.health);
		Assert.Equal(blue, player.stickman.lines[0].material.color);
		Assert.True(MainCamera.instance.inCutscene);
		Assert.True(LevelManager.justUnlocked);
		Assert.Equal(allPieces ? 2 : 1, AchievementService.instance.earned.Count);
		// Read through a fresh SaveGameManager, whose saveData holds the values written when the
		// possession ended.
		SaveData saved = new GameObject().AddComponent<SaveGameManager>().saveData;
		Assert.Equal(9, saved.lastLevel);
		Assert.True(saved.evilDefeated);
		Assert.Equal(allPieces, saved.friendSaved);

		// 5.5 seconds later the evil back part is hidden, the cutscene is over and the screen
		// flash is at full alpha; the credits load within three more seconds.
		Frames(5.5f);
		Assert.False(friend.evilBodyBack.gameObject.activeSelf);
		Assert.False(MainCamera.instance.inCutscene);
		Assert.Equal(1, GameScreen.instance.flashAlpha);
		Frames(3);
		Assert.Equal(1, AnalyticsService.instance.levelsCompleted);
		Assert.Equal("Credits", Application.loadedLevelName);
	}

	[Fact]
	public void YWalkingTurnsGravityOff(){
		friend.SetYWalking(true);
		Assert.False(friend.rigidbody.useGravity);
		friend.SetYWalking(false);
		Assert.True(friend.rigidbody.useGravity);
	}
}
