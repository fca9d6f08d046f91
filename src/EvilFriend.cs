/*
 * Drives a stickman companion that can be turned evil, grow extra evil parts in stages, move by
 * flying along waypoints, jumping in a bouncing arc or hovering, and possess the player. Update
 * does all per-frame work: it consumes the public trigger flags in the same frame it sees them,
 * runs at most one movement mode (flying before jumping before hovering), then steps the
 * possession. Messages on the "friend" channel start flying or jumping or destroy the object; the
 * subscription made in Start is removed in OnDestroy. EndPossession hands control to DeathAnim,
 * which saves progress, plays a staged death animation and finally loads the credits through
 * GoToCredits.
 */
using UnityEngine;
using System.Collections;

public class EvilFriend : Stickman {
	
	/// <summary>
	/// MakeEvil reparents these parts onto the stickman's eyes, hands and center, and Update then
	/// reveals them one step at a time.
	/// </summary>
	public Transform evilEyeRight, evilEyeLeft, evilHandRight, evilHandLeft, evilBodyBack;
	public bool evil;
	/// <summary>
	/// Total length of the staged reveal; each of the four steps waits a quarter of it, so 2
	/// seconds gives 0.5 seconds between steps.
	/// </summary>
	public float evilTransformTime;
	/// <summary>
	/// The amount of time the flying takes between two points.
	/// </summary>
	private float _flyTime = 0.45f;
	/// <summary>
	/// The amount of time the jump takes between two points.
	/// </summary>
	private float _jumpTime = 4;
	/// <summary>
	/// Cached on the first MakeEvil so later calls rescale from the original size instead of
	/// compounding; Vector3.zero means not cached yet.
	/// </summary>
	private Vector3 _originalEyeRightScale, _originalEyeLeftScale;
	public bool makeEvil;
	private bool _flying;
	private int _flyIndex;
	
	public string initialState;
	public GameObject wings;
	public bool hovering;
	public Transform[] flyPoints;
	private float _flyTimer;
	private Vector3 _flyStart;
	
	private bool _jumping;
	private float _jumpTimer;
	private Vector3 _jumpStart;
	public Transform jumpTarget;
	
	/// <summary>
	/// Hovering moves 2 units per second and flips direction every _hoverTime seconds, so each leg
	/// covers about 2.5 units.
	/// </summary>
	private float _hoverCounter;
	private bool _hoverUp;
	private float _hoverTime = 1.25f;
	
	/// <summary>
	/// Number of evil parts revealed so far, from 0 to _evilTransformSteps.
	/// </summary>
	private int _evils;
	private float _evilCounter;
	private int _evilTransformSteps = 4;
	
	/// <summary>
	/// Keeps GoToCredits from tracking the level or loading the scene a second time.
	/// </summary>
	private bool _wentToCredits;
	
	public bool stickmanDropped{
		get{ return _stickmanDropped; }
	}
	
	private InkBallShooter _inkBallShooter;
	
	public bool dropStickmanTrigger;
	public bool warpToPlayerTrigger;
	public bool endPossessionTrigger;
	public bool possessPlayer, possessPlayerReached;
	private bool _stickmanDropped;
	/// <summary>
	/// Before the player turns evil, health drains from max to 0.5 in about _prePossesionTime
	/// seconds; afterwards it climbs back from 0.5 to max in about _possesionTime seconds.
	/// </summary>
	private float _prePossesionTime = 5f;
	private float _possesionTime = 20f;
	
	public bool billboard;
	/// <summary>
	/// Returns the drawing's distortion animator that Start stores in _anim.
	/// </summary>
	public new Animator anim{
		get{ return _anim; }
	}
	
	public AudioClip deathSound, dropSound;
	public AudioSource possessionSound;
	
	/// <summary>
	/// If a drawing is already set, plays initialState and adds a billboard tilted 30 degrees; the
	/// "friend" subscription at the end has to be matched by the one in OnDestroy.
	/// </summary>
	public override void Start () {
		base.Start();
		DrawingManager.instance.TrySetEvilFriend(this);
		
		stickmanType = StickmanType.Friend;
		//Add to the cutscene list to be spawned on the credits
		if(CutsceneController.instance){
			CutsceneController.instance.AddStickman(this, (int)stickmanType);
		}
		
		if(_stickmanDrawing){
			_anim = _stickmanDrawing.distortion.animator;
			if(!string.IsNullOrEmpty(initialState)){
				_anim.Play(initialState);
			}
			
			Billboard billboard = gameObject.AddComponent<Billboard>();
			billboard.xRotationOffset = 30;
			billboard.x = true;
			billboard.y = true;
			billboard.forceUpdate = true;
		}
		
		_inkBallShooter = GetComponentInChildren<InkBallShooter>();
		
		Messenger.instance.Subscribe("friend", OnFriendMessage);
	}
			
	public override void SetStickmanDrawing (StickmanDrawing stickman){
		base.SetStickmanDrawing(stickman);
		// Published only after the base call has applied the drawing.
		Messenger.instance.Publish("friend", new Message(this, "stickmanset"));
	}
	
	public void Update(){
		// The warp trigger only chains into the drop trigger, and the drop check right below
		// consumes it in the same frame.
		if(warpToPlayerTrigger){
			warpToPlayerTrigger = false;
			dropStickmanTrigger = true;
		}
		
		if(dropStickmanTrigger){
			dropStickmanTrigger = false;
			DropStickman();
		}

		// The first step fires at once because _evilCounter starts at 0; after that each step
		// waits evilTransformTime/4. Reveal order is body back, right hand, left hand, then both
		// eyes, and the block stops after the fourth step.
		if(evil && _evils < _evilTransformSteps){
			if(_evilCounter > 0)
				_evilCounter -= Time.deltaTime;
			else{
				_evilCounter = evilTransformTime/_evilTransformSteps;
				
				switch(_evils){
				case 0:
					evilBodyBack.gameObject.SetActive(true);
				break;
				case 1:
					evilHandRight.gameObject.SetActive(true);
				break;
				case 2:
					evilHandLeft.gameObject.SetActive(true);
				break;
				case 3:
					evilEyeLeft.gameObject.SetActive(true);
					evilEyeRight.gameObject.SetActive(true);
				break;
				}
				
				_evils++;
			}
		}
		
		//Check if flying
		if(_flying)
		{	
			//Movement
			if(_flyIndex == 0)
				transform.position = Vector3.Lerp(_flyStart, flyPoints[_flyIndex].position, Mathf.SmoothStep(0, 1, _flyTimer/_flyTime));
			else
				transform.position = Vector3.Lerp(flyPoints[_flyIndex-1].position, flyPoints[_flyIndex].position, Mathf.SmoothStep(0, 1, _flyTimer/_flyTime));
			
			// Leftover time carries into the next segment so every segment lasts _flyTime
			// regardless of frame rate; with 0.45 and a timer of 0.47, the next segment starts at
			// 0.02. Segment 0 starts from _flyStart and later segments start from the previous
			// point.
			_flyTimer += Time.deltaTime;
			if(_flyTimer >= _flyTime){
				_flyTimer = _flyTimer - _flyTime;
				_flyIndex++;
				
				if(_flyIndex > flyPoints.Length - 1){
					_flying = false;
				}
			}
			
		}else if(_jumping){
			
			//Movement
			_jumpTimer += Time.deltaTime;
			// p runs from 0 to 1 over _jumpTime. The height is 3*(1 + sin(30p - 0.5) + 3*(0.5 -
			// |0.5 - p|)), which is a fast bounce on top of a triangular arch. At p=0 this is
			// about 1.6 units and at p=0.5 about 10.3. Vector3.Lerp clamps p, so overshooting on
			// the last frame stays on the target.
			float p = _jumpTimer/_jumpTime;
			transform.position = Vector3.Lerp(_jumpStart, jumpTarget.position, p) + Vector3.up * 3 * (1 + Mathf.Sin(-0.5f + p * 30) + 3 * (0.5f - Mathf.Abs(0.5f - p)));
			
			// StopJump also releases a possessed player from the parenting done in SetFlying.
			if(_jumpTimer >= _jumpTime){
				_jumping = false;
				StopJump();
			}
			
		}else if(hovering){
			//Movement
			
			if(_hoverCounter > 0){
				// The counter starts at 0, so the first frame only flips direction without moving.
				_hoverCounter -= Time.deltaTime;
				transform.position = transform.position + (_hoverUp ? Vector3.up * Time.deltaTime * 2 : Vector3.down * Time.deltaTime * 2);
					
			}else{
				_hoverCounter = _hoverTime;
				_hoverUp = !_hoverUp;
			}
		}
		
		//Possess the player
		if(possessPlayer){
			// The friend closes in at 20 units per second until it is within 1 unit (sqrMagnitude
			// < 1), then snaps to the player every frame.
			Vector3 d = Player.instance.transform.position - transform.position;
			if(d.sqrMagnitude < 1){
				transform.position = Player.instance.transform.position;
				// The sound is switched on only on the first frame of contact.
				if(!possessPlayerReached){
					possessionSound.gameObject.SetActive(true);
					possessionSound.volume = 0.25f;
					possessPlayerReached = true;
				}
				
				// Once the player is evil, health rises toward max and speedMod = (1 -
				// health/max)*0.75, so half health gives 0.375 and full health gives 0; reaching
				// max kills the player. Nothing changes while the camera is in a cutscene.
				if(Player.instance.evil){
					if(!MainCamera.instance.inCutscene){
						if(Player.instance.health < Player.instance.maxHealth){
							Player.instance.health += Time.deltaTime * (Player.instance.maxHealth - 0.5f)/_possesionTime;
							
							//Update speed
							Player.instance.speedMod = (1 - Player.instance.health / Player.instance.maxHealth) * 0.75f;
							
							possessionSound.volume = 0.25f + (Player.instance.health / Player.instance.maxHealth) * 0.75f;
						}else{
							Player.instance.Die(DamageSource.Evil);
						}
					}
				}else{
					// The actual loss comes from the subtraction below, not from Hurt's zero
					// amount. At 0.5 or less the player is flagged evil, which keeps this branch
					// from running again on the next frame.
					if(Player.instance.health > 0.5f){
						Player.instance.Hurt(0, DamageSource.Generic);
						Player.instance.health -= Time.deltaTime * (Player.instance.maxHealth - 0.5f)/_prePossesionTime;
					}else{
						//Start cutscene
						Player.instance.evil = true; //Make him evil
						Player.instance.stickman.combinedMesh.MakeEvil();
						CutsceneController.instance.StartCutscene("FriendsReturnCutscene");
					}
				}
			}else{
				transform.position += d.normalized * Time.deltaTime * 20;
			}
			
		}
		
		if(endPossessionTrigger){
			endPossessionTrigger = false;
			EndPossession();
		}
	}
	
	/// <summary>
	/// Places the speech bubble 3.5 units above half the capsule height.
	/// </summary>
	public override void AdaptToStickman(){
		base.AdaptToStickman();
		
		if(speechBubble){
			Vector3 pos = speechBubble.transform.localPosition;
			pos.y = capsuleCollider.height/2 + 3.5f;
			speechBubble.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Does nothing unless possessing. It restores the player to not evil, full speed and 0.5
	/// health, reloads the selected stickman drawing if one exists, then starts the death sequence.
	/// </summary>
	public void EndPossession(){
		if(possessPlayer){
			possessPlayer = false;
			Player.instance.evil = false;
			Player.instance.speedMod = 1;
			Player.instance.health = 0.5f;
			DrawingData data;
			if(SaveGameManager.instance.GetSelectedData(out data, DrawingType.Stickman)){
				Player.instance.stickman.LoadDrawing(data, false);
			}
			//Friend loses ink and drops down dead..
			StartCoroutine(DeathAnim());
		}
	}
	
	IEnumerator GoToCredits(){
		//Change to gameover after a sec
		if(!_wentToCredits){
			AnalyticsService.instance.TrackLevelCompleted();
			_wentToCredits = true;
			yield return new WaitForSeconds(2);
			SceneLoader.Load("Credits");
		}
	}
	
	/// <summary>
	/// Returns early if already evil. Both eyes are scaled by head width/5 from their cached size,
	/// so a width of 10 doubles them. Every part sits at z -0.5 in front of its anchor, and a
	/// hovering friend gets wings, loses its collider and gravity, and records _flyStart.
	/// </summary>
	public void MakeEvil(){
		if(evil)
			return;
		
		evil = true;
		
		stickman.combinedMesh.MakeEvil();
		
		evilEyeLeft.transform.parent = stickman.leftEyeWorld.transform;
		
		if(_originalEyeLeftScale == Vector3.zero)
			_originalEyeLeftScale = evilEyeLeft.transform.localScale;
		evilEyeLeft.transform.localScale = _originalEyeLeftScale * stickman.head.width/5;
		
		evilEyeLeft.transform.localPosition = new Vector3(0, 0, -0.5f);
		evilEyeLeft.transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		evilEyeRight.transform.parent = stickman.rightEyeWorld.transform;
		if(_originalEyeRightScale == Vector3.zero)
			_originalEyeRightScale = evilEyeRight.transform.localScale;
		evilEyeRight.transform.localScale = _originalEyeRightScale * stickman.head.width/5;
		
		evilEyeRight.transform.localPosition = new Vector3(0, 0, -0.5f);
		evilEyeRight.transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		evilHandLeft.transform.parent = stickman.leftHandWorld.transform;
		evilHandLeft.transform.localPosition = new Vector3(0, 0, -0.5f);
		evilHandLeft.transform.localRotation = Quaternion.Euler(0, 0, 200);
		
		evilHandRight.transform.parent = stickman.rightHandWorld.transform;
		evilHandRight.transform.localPosition = new Vector3(0, 0, -0.5f);
		evilHandRight.transform.localRotation = Quaternion.Euler(0, 0, 160);
		
		
		evilBodyBack.transform.parent = stickman.centerWorld.transform;
		evilBodyBack.transform.localPosition = new Vector3(0, 1, 0.25f);
		evilBodyBack.transform.localScale = new Vector3(8, 8, 1);
		evilBodyBack.transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		if(hovering){
			wings.SetActive(true);
			capsuleCollider.enabled = false;
			rigidbody.useGravity = false;
			_flyStart = transform.position;
		}
	}
	
	/// <summary>
	/// Turns gravity off while y-walking and back on otherwise, without calling the base method.
	/// </summary>
	public override void SetYWalking (bool on){
		yWalking = on;
		
		if(yWalking){
			rigidbody.useGravity = false;
		}else{
			rigidbody.useGravity = true;
		}
	}
	
	/// <summary>
	/// Handles messages sent out to the friend.
	/// </summary>
	/// <param name="message"></param>
	public void OnFriendMessage(Message message){
		// "fly" and "level8jump" both show the wings first, but only the jump branch checks that
		// wings exists.
		if(message.message == "fly"){
			if(!wings.activeInHierarchy){
				wings.SetActive(true);
			}
			
			StartCoroutine(SetFlying());
		}
		
		if(message.message == "destroy"){
			Destroy(gameObject);
		}

		if(message.message == "level8jump"){
			if(wings && !wings.activeInHierarchy){
				wings.SetActive(true);
			}
			StartCoroutine(SetJumping());
		}
	}
	
	/// <summary>
	/// Waits 1.9 seconds unless the cutscene is being skipped, then carries a possessed player as a
	/// child and turns off collision and gravity. A skip places the friend on the last fly point.
	/// </summary>
	private IEnumerator SetFlying(){
		//Wait before taking off
		float waitTimer = 0;
		while(waitTimer < 1.9f && !MainCamera.instance.skippingCutscene){
			waitTimer += Time.deltaTime;
			yield return null;
		}
		
		if(possessPlayer){
			Player.instance.transform.parent = transform;
		}
		capsuleCollider.enabled = false;
		rigidbody.useGravity = false;
		
		//Cutscene check
		if(MainCamera.instance.skippingCutscene){
			transform.position = flyPoints[flyPoints.Length - 1].position;
			yield break;
		}
		
		_flying = true;
		_flyIndex = 0;
		_flyStart = transform.position;
		
		// Update does the movement; this loop only watches for a skip.
		while(_flying){
			//Skip cutscene
			if(MainCamera.instance.skippingCutscene){
				transform.position = flyPoints[flyPoints.Length-1].position;
				_flying = false;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// The credits load is requested 2 seconds in, while the jump itself is timed over _jumpTime.
	/// </summary>
	private IEnumerator SetJumping(){
		_jumping = true;
		_jumpTimer = 0;
		_jumpStart = transform.position;
		yield return new WaitForSeconds(2);
		SceneLoader.Load("Credits");
	}
	
	private void StopJump(){
		_jumping = false;
		
		if(possessPlayer){
			Player.instance.transform.parent = null;
			Player.instance.rigidbody.isKinematic = false;
			Player.instance.SetIsKinematic(false);
		}
	}
	
	/// <summary>
	/// The check guards against Messenger.instance being missing during teardown.
	/// </summary>
	void OnDestroy(){
		if(Messenger.instance){
			Messenger.instance.Unsubscribe("friend", OnFriendMessage);
		}
	}
	
	/// <summary>
	/// Moves the evil parts off the stickman onto this object and detaches the stickman as its own
	/// falling body. That body gets a tag, a copy of this capsule's shape and a gravity rigidbody,
	/// while this object is frozen kinematic and stops shooting.
	/// </summary>
	public void DropStickman(){
		_stickmanDropped = true;
		audioSource.PlayOneShot(dropSound);
		
		evilEyeLeft.transform.parent = transform;
		evilEyeRight.transform.parent = transform;
		evilHandLeft.transform.parent = transform;
		evilHandRight.transform.parent = transform;
		evilBodyBack.transform.parent = transform;
		
		stickman.transform.parent = null;
		stickman.GetComponentInChildren<Animator>().enabled = false;
		stickman.gameObject.tag = "EvilFriend";
		
		CapsuleCollider col = stickman.gameObject.AddComponent<CapsuleCollider>();
		col.height = capsuleCollider.height;
		col.radius = capsuleCollider.radius;
		col.center = capsuleCollider.center;
		
		stickman.gameObject.AddComponent<Rigidbody>().useGravity = true;
		
		rigidbody.isKinematic = true;
		if(_inkBallShooter)
			_inkBallShooter.enabled = false;
	}
	
	public void PossessPlayer(){
		possessPlayer = true;
	}
	
	public IEnumerator DeathAnim(){
		MainCamera.instance.StartCinematic(transform, 0, true);
		MainCamera.instance.Shake(1f, 1f);
		
		//Save data
		SaveGameManager.instance.saveData.lastLevel = 9;
		SaveGameManager.instance.saveData.evilDefeated = true;
		AchievementService.instance.EarnAchievement(GameAchievement.DefeatEvilInk, true);
		// friendSaved is true only when the count of collected pieces equals the number of
		// PuzzlePieceID values.
		SaveGameManager.instance.saveData.friendSaved = SaveGameManager.instance.saveData.collectedPuzzlePieces.Count == System.Enum.GetValues(typeof(PuzzlePieceID)).Length;
		if(SaveGameManager.instance.saveData.friendSaved){
			AchievementService.instance.EarnAchievement(GameAchievement.SaveFriend, true);
		}
		LevelManager.justUnlocked = true;
		SaveGameManager.instance.SaveGameData();
		
		//make sound
		possessionSound.gameObject.SetActive(false);
		audioSource.PlayOneShot(deathSound);
		//Animate his death
		hovering = false;
		// Over t1 (0.75 s) the eyes grow to twice their size by t2 and shrink back, while the
		// wings shrink to zero over the whole span.
		float t = 0, t1 = 0.75f, t2 = t1 / 2;
		
		evilEyeLeft.transform.parent = evilBodyBack;
		evilEyeRight.transform.parent = evilBodyBack;
		evilHandLeft.transform.parent = evilBodyBack;
		evilHandRight.transform.parent = evilBodyBack;
		//Wide eyes
		Vector3 eyeLeftScale = evilEyeLeft.localScale;
		Vector3 eyeRightScale = evilEyeRight.localScale;
		
		Vector3 wingsScale = Vector3.one;
		if(wings){
			wings.GetComponent<Animator>().enabled = false;
			wingsScale = wings.transform.localScale;
		}
		
		while(t < t1){
			float p = t < t2 ? t / t2 : (t1 - t) / t2;
			
			evilEyeLeft.localScale = Vector3.Lerp(eyeLeftScale, eyeLeftScale * 2f, p);
			evilEyeRight.localScale = Vector3.Lerp(eyeRightScale, eyeRightScale * 2f, p);
			
			if(wings)
				wings.transform.localScale = Vector3.Lerp(wingsScale, Vector3.zero, t/t1);
			t += Time.deltaTime;
			yield return null;
		}
		
		//Shake body
		MainCamera.instance.Shake(1f, 1f);
		Vector3 bodyOrigin = evilBodyBack.localScale;
		// The 16 steps alternate between (-1,+1) on odd steps and (+1,-1) on even steps, offset
		// from bodyOrigin, with size s = clamp(i/4, 0.5, 2): 0.5 at step 1, 1 at step 4, 2 from
		// step 8. Step 16 stretches to origin plus (0,2,0).
		for(int i = 1; i <= 16; i++){
			Vector3 bodyStart = evilBodyBack.localScale;
			float s = Mathf.Clamp(i / 4f, 0.5f, 2f);
			int hdir = i % 2 == 0 ? 1 : -1;
			int vdir = i % 2 != 0 ? 1 : -1;
			Vector3 bodyEnd = i < 16 ? bodyOrigin + new Vector3(hdir, vdir, 1) * s : bodyOrigin + new Vector3(0, 2, 0);
			
			t = 0;
			// i/16 is integer division, so steps 1 to 15 last 0.25 seconds each and step 16 lasts
			// 0.1.
			t1 = 0.1f + (1 - i / 16) * 0.15f;
			while(t < t1){
				evilBodyBack.localScale = Vector3.Lerp(bodyStart, bodyEnd, t/t1);
				t += Time.deltaTime;
				yield return null;
			}
		}
		
		//Rotate body
		MainCamera.instance.Shake(1f, 1f);
		t1 = 0.25f;
		t = 0;
		Vector3 bodyStart2 = evilBodyBack.localScale;
		// Flattens the body to zero height over 0.25 seconds while turning it 15 degrees per
		// second.
		Vector3 bodyEnd2 = bodyOrigin;
		bodyEnd2.y = 0;
		while(t < t1){
			evilBodyBack.transform.rotation = evilBodyBack.transform.rotation * Quaternion.AngleAxis(15 * Time.deltaTime, Vector3.forward);
			evilBodyBack.localScale = Vector3.Lerp(bodyStart2, bodyEnd2, t/t1);
			t += Time.deltaTime;
			
			yield return null;
		}
		
		//After animating, shake again, flash and go to credits
		MainCamera.instance.Shake(1f, 1f);
		
		//Turn off the body
		evilEyeLeft.gameObject.SetActive(false);
		// The parts are hidden before the cinematic ends and the white flash starts, and the
		// credits follow one second later.
		evilEyeRight.gameObject.SetActive(false);
		evilHandLeft.gameObject.SetActive(false);
		evilHandRight.gameObject.SetActive(false);
		evilBodyBack.gameObject.SetActive(false);
		
		MainCamera.instance.EndCinematic(true);
		GameScreen.instance.WhiteFlash(2, 5f, 5f);
		
		//Wait a second then go to credits
		yield return new WaitForSeconds(1);
		StartCoroutine(GoToCredits());
	}
}
