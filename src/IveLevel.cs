/*
 * Runs one level scene. Awake registers the component as the static instance, sets up DOTween
 * once, turns fog on or off and shows an ad. Start finds the player and walks it along the
 * children of a "LevelInPath" object, first opening any door tagged "DoorIn", and then calls
 * LevelInit. LevelInit either hands the story parts to the GUI or calls LevelStart, which
 * activates the player and starts the hazard tweens, or plays a scripted robot scene when emoRobot
 * is set. OnTriggerChild reacts to named triggers, and OnGoToNextLevel tears the scene down and
 * fades to the next scene index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31.TransitionKit;
using DG.Tweening;

public class IveLevel : MonoBehaviour {
	//Timing controll vars
	[System.NonSerialized, HideInInspector]
	public bool levelstarted = false;
	[System.NonSerialized, HideInInspector]
	public bool paused = false;



	//GUI Text, dont panic
	public List<string> storyParts			= new List<string>();


	//General
	public GameObject Player;
	public Transform tPlayer;
	/// <summary>
	/// Assigned in Awake, so each newly loaded level replaces the previous reference.
	/// </summary>
	public static IveLevel instance;
	public GameObject emoRobot;
	[SerializeField]
	public List<Transform> hazards;

	private PlayerMove playerMove;

	private void Awake() {
		instance				= this;
		// Set to 30 on every level Awake, so it overrides the 60 the menu sets when the menu
		// initialized DOTween.
		Application.targetFrameRate 	= 30;
		//------------
		if(!Menu.dotweenInitialized) {
			DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
			Menu.dotweenInitialized = true;
			Application.targetFrameRate 	= 30;
			QualitySettings.vSyncCount 		= 0;
		}
		// Fog is on only when the scene build index is 8.
		RenderSettings.fog = Application.loadedLevel == 8;
		AdsController.ShowAd();
	}
	public void LevelStart() {
		if(emoRobot == null) {
			// Relies on Start having already found the player and filled playerMove.
			playerMove.Activate();
			Camera.main.GetComponent<GUIManager>().createPauseMenu();

			for(int i = 0; i < hazards.Count; i++) {

				Transform t = hazards[i];
				if(t == null) { continue; }

				// Each hazard slides 15 units along X over 3 seconds and back, forever. At each
				// end of the swing, the laser of the turret on its parent is switched on only if
				// the roll from Random.Range(0, 100) is above 50 and the hazard is within 30 units
				// of the player. For example, a roll of 72 at distance 12 turns it on, and the
				// same roll at distance 40 turns it off.
				t.DOMoveX(t.position.x + 15f, 3f, false).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InCirc).OnStepComplete(()=>{
					t.parent.GetComponent<WSP_HRezBeamTurret>().LaserWeapon.SetOnOff(
						UnityEngine.Random.Range(0, 100) > 50 &&
						Vector3.Distance(t.position, tPlayer.position) < 30f
					);
				});
			}
			if(Application.loadedLevel != 2) {
				levelstarted = true;
			}
		} else {
			// Only "infobot" on scene index 2 has a scripted scene, and the player is not
			// activated on this branch.
			switch(emoRobot.name) {
			case "infobot":
				switch(Application.loadedLevel) {
					case 2:
							
					// The player waits 3 seconds and then walks to a fixed point over 3 seconds.
					tPlayer.DOMove(new Vector3(-2.3f, 0, -2.5f), 3f).SetDelay(3f).OnStart(()=>{
						playerMove.animator.CrossFade("Walk", 0.2f);
					}).OnComplete(()=>{
						playerMove.animator.Play("Idle");
					});

					Transform tRobot = emoRobot.transform;
					Vector3 vRobot = new Vector3(1.9f, -0.78f, 7.3f);

					tRobot.animation.CrossFade("Waving", 0.53f);
					tRobot.audio.Play();

					// After 1.5 seconds the robot walks for 4.4 seconds, facing a point half a
					// unit beyond its target.
					tRobot.DOMove(vRobot, 4.4f).SetDelay(1.5f).OnStart(()=>{
						tRobot.animation.CrossFade("Walk", 0.1f);
						tRobot.DOLookAt(vRobot + Vector3.forward/2, 1f);
					}).OnComplete(()=>{
						// The integer Random.Range(1, 3) returns 1 or 2, so the clip is Typing1 or
						// Typing2.
						tRobot.animation.CrossFade("Typing"+UnityEngine.Random.Range(1, 3).ToString(), 0.21f);
						// Endless cycle: wait 4 to 7 seconds, then turn toward the player while
						// pointing. At the end of each step every tween on the robot pauses and a
						// look-back runs after 3 to 5 seconds. Its completion plays Glitch and
						// resumes the paused tweens, which restarts the cycle.
						tRobot.DOLookAt(tPlayer.position, 2f).SetDelay(UnityEngine.Random.Range(4, 8)).SetLoops(-1, LoopType.Restart).OnStart(()=>{
							tRobot.animation.CrossFade("Point", 0.21f);
						}).OnStepComplete(()=>{
							List<Tween> tweens = DOTween.TweensByTarget(tRobot, false);
							for (int i = 0; i < tweens.Count; i++) {
								tweens[i].Pause();
							}
							tRobot.DOLookAt(vRobot + Vector3.forward/2, 1f).SetDelay(UnityEngine.Random.Range(3, 6)).OnStart(()=>{
								tRobot.animation.CrossFade("Typing"+UnityEngine.Random.Range(1, 3).ToString(), 0.1f);
							}).OnComplete(()=>{
								tRobot.animation.CrossFade("Glitch", 0.31f);
								List<Tween> tweens1 = DOTween.TweensByTarget(tRobot, false);
								for (int i = 0; i < tweens1.Count; i++) {
									tweens1[i].Play();
								}
							});
						});
						// Runs once, when the robot's first walk completes.
						Camera.main.GetComponent<GUIManager>().CreateLevelSelector();
					});
					break;
				}
				break;
			}
		}
	}
	/// <summary>
	/// When story parts exist, the player stays deactivated and camera follow is enabled while the
	/// GUI shows the story. Otherwise the level starts at once.
	/// </summary>
	private void LevelInit() {
		if(storyParts.Count > 0) {
			playerMove.Deactivate();
			CameraFollow.instance.enabled = true;
			CameraFollow.instance.guiManager.CreateStory(this);
		} else {
			LevelStart();
		}
	}
	void Start() {
		if(MusicController.instance == null) {
			// If no MusicController exists yet, one is created from a Resources prefab.
			GameObject goMusic = Instantiate(Resources.Load<GameObject>("MusicController")) as GameObject;
			if(goMusic){
				goMusic.GetComponent<MusicController>().ChangeMusic(string.Empty);
			}
		} else {
			MusicController.instance.ChangeMusic(string.Empty);
		}
		if(Player == null) {
			Player = GameObject.Find("Player");
		}
		// Without a player object nothing below runs, so the level never initializes.
		if(!Player) { return; }
		playerMove = Player.GetComponent<PlayerMove>();
		tPlayer = Player.transform;

		GameObject LevelInPath = GameObject.Find("LevelInPath");
		if(LevelInPath != null) {
			// Holds the child positions in order. The player is first placed on child 0 so the
			// walk starts where it stands.
			Vector3[] path = new Vector3[LevelInPath.transform.childCount];
			if(LevelInPath.transform.childCount > 0) {	
				tPlayer.position = LevelInPath.transform.GetChild(0).position;
				tPlayer.rotation = LevelInPath.transform.GetChild(0).rotation;
				for(int i = 0; i < LevelInPath.transform.childCount; i++) {
					path[i] = LevelInPath.transform.GetChild(i).position;
				}

				GameObject[] list = GameObject.FindGameObjectsWithTag("DoorIn");
				if(list.Length == 0) {
					playerMove.Deactivate();
					// Duration is one second per waypoint, so 5 children take 5 seconds. The
					// player faces ahead along the curve.
					tPlayer.DOPath(path, 1 * LevelInPath.transform.childCount, PathType.CatmullRom, PathMode.Full3D)
						.SetLookAt(.6f)
						.OnComplete(()=>{
							LevelInit();
						});
					return;
				} else {
					// Each DoorIn-tagged object is handled by its name, and names not listed here
					// are ignored.
					for(int i = 0; i < list.Length; i++) {
						GameObject go = list[i];
						if(!go) { continue; }
						Transform doorin = go.transform;
						switch(go.name) {
							case "doorin":
							playerMove.Deactivate();

							// The door slides to local Z 6 with its sound, and the player then
							// walks the path. When the walk ends, the door sound plays again, the
							// door closes over 4.2 seconds and LevelInit runs.
							doorin.DOLocalMoveZ(6f, 3.4f, false).SetEase(Ease.InOutBounce)
								.OnStart(()=>{
									doorin.GetComponent<AudioSource>().Play();
								})
								.OnComplete(()=>{
									doorin.GetComponent<AudioSource>().Pause();	
									playerMove.animator.CrossFade("Walk", 0.1f);
									tPlayer.DOPath(path, 1 * LevelInPath.transform.childCount, PathType.CatmullRom, PathMode.Full3D)
										.SetLookAt(.6f)
										.OnComplete(()=>{
											doorin.GetComponent<AudioSource>().Play();
											doorin.DOLocalMoveZ(0, 4.2f);
											LevelInit();
										});
								});
							break;
							case "doorin1":
							playerMove.Deactivate();

							playerMove.LookTarget.DOLocalMoveZ(4, 0.1f);

							// Starts the clip halfway through.
							doorin.audio.time = doorin.audio.clip.length/2;
							doorin.audio.Play();
							
							doorin.DOLocalMoveZ(0.22f, 1f).OnComplete(()=>{
								doorin.DOLocalMoveX(-4.73f, 1f).OnComplete(()=>{
									playerMove.animator.CrossFade("Walk", 0.1f);
									// Integer division halves the duration, so 5 children give 5/2
									// = 2 seconds.
									tPlayer.DOPath(path, 1 * LevelInPath.transform.childCount/2, PathType.CatmullRom, PathMode.Full3D)
									.SetLookAt(.2f)
									.OnComplete(()=>{
										playerMove.LookTarget.DOLocalMoveZ(0, 0.9f);
										doorin.DOLocalMove(Vector3.zero, 1f).OnComplete(()=>{
											LevelInit();
										});
									});
								});
							});
							break;
							case "LeftDoor1":
							// Only bounces out by 1 unit and back (two yoyo loops) without
							// touching the player. The entry walk is started by the RightDoor1
							// case.
							doorin.DOLocalMoveX(doorin.localPosition.x + 1f, 1f).SetEase(Ease.OutExpo).SetLoops(2, LoopType.Yoyo);
							break;
							case "RightDoor1":
							playerMove.Deactivate();
							CameraFollow.instance.enabled = false;
							doorin.GetComponent<AudioSource>().Play();
							doorin.DOLocalMoveX(
								doorin.localPosition.x - 1f,
								1f).SetEase(Ease.OutExpo).SetLoops(2, LoopType.Yoyo)
								.OnStepComplete(()=>{
									// Replays the door sound for the return swing if it has
									// stopped.
									if(!doorin.audio.isPlaying) {
										doorin.GetComponent<AudioSource>().Play();
									}
								})
								.OnStart(()=>{
									// Fires when the door starts moving, and the walk begins 1
									// second later.
									tPlayer.DOPath(path, 1 * LevelInPath.transform.childCount, PathType.CatmullRom, PathMode.Full3D)
									.SetDelay(1f)
									.SetLookAt(.6f)
									.OnComplete(()=>{
										LevelInit();
									});
								});
							break;
						}
					}
				}
			}
			
		} else {
			LevelInit();
		}
	}

	/// <summary>
	/// Dispatches on the trigger object's name. Nothing happens unless the trigger, its hit object
	/// and its game object all exist.
	/// </summary>
	void OnTriggerChild(TriggerParent trigger) {
		if(trigger == null || trigger.hitObject == null || trigger.gameObject == null) {
			return;
		}

		string name = trigger.gameObject.name;
		switch(name) {
		case "LevelExit":

			// Disabled so the exit fires only once.
			trigger.gameObject.collider.enabled = false;
			playerMove.OnTriggerLevelEnd();
			break;
		case "RocketStart":
			Transform tRocket = GameObject.Find("Rocket").transform;
			Transform tCamera = Camera.main.transform;
			CameraFollow camf = tCamera.GetComponent<CameraFollow>();
			Transform tRocketFire = tRocket.GetChild(0);
			playerMove.Deactivate();
			// Sequence: the player moves to the launch point over 2 seconds, camera follow stops,
			// the fire child appears and the rocket shakes for 6 seconds. The player is then
			// hidden, the fire sound fades out, the rocket sound plays, and the rocket rises to Y
			// 25.73 over 6 seconds before the level ends.
			tPlayer.DOMove(new Vector3(455.3f, 8.35f, 0f), 2f).OnComplete(()=>{
				camf.enabled = false;
				tRocketFire.gameObject.SetActive(true);
				tRocket.DOShakeRotation(6f, new Vector3(0.9f, 0,  1f) * 6f, 9, 166).OnComplete(()=>{
					playerMove.gameObject.SetActive(false);
					tRocketFire.GetComponent<AudioSource>().DOFade(0f, 0.4f);
					tRocket.audio.DOFade(0.6f, 0.1f);
					tRocket.audio.Play();
					tRocket.DOMoveY(25.73f, 6f).SetEase(Ease.OutBack).OnComplete(()=>{
						playerMove.OnTriggerLevelEnd();
					});
				});
			});
			break;
		case "Door_Open":
			// Off until the doors have closed again, so entering while they are open cannot push them further.
			trigger.GetComponent<Collider>().enabled = false;
			// Door names are built from valueForParent, so a value of 3 finds "Door_3_L" and
			// "Door_3_R".
			GameObject goLeft = GameObject.Find("Door_"+trigger.valueForParent.ToString()+"_L");
			if(goLeft) {
				Transform tDoorLeft = goLeft.transform;
				// Kills tweens already running on the door so a new opening does not stack with a
				// pending close.
				DOTween.Kill(tDoorLeft);
				// The door moves along local X when its world Y rotation is exactly 0, otherwise
				// along Z, and the right door goes the opposite way. After 6 seconds, independent
				// of time scale, it moves back from wherever it stands at that moment.
				tDoorLeft.DOLocalMove(tDoorLeft.eulerAngles.y == 0 ? tDoorLeft.localPosition - Vector3.right : tDoorLeft.localPosition - Vector3.forward, 0.6f).OnComplete(()=>{
					DOVirtual.DelayedCall(6f, ()=> {
						tDoorLeft.DOLocalMove(tDoorLeft.eulerAngles.y == 0 ? tDoorLeft.localPosition + Vector3.right : tDoorLeft.localPosition + Vector3.forward, 0.6f).OnComplete(()=> trigger.GetComponent<Collider>().enabled = true);
					}, true);
				});
				goLeft.audio.Play();
			}
			GameObject goRight = GameObject.Find("Door_"+trigger.valueForParent.ToString()+"_R");
			if(goRight) {
				Transform tDoorRight = goRight.transform;
				DOTween.Kill(tDoorRight);
				tDoorRight.DOLocalMove(tDoorRight.eulerAngles.y == 0 ? tDoorRight.localPosition + Vector3.right : tDoorRight.localPosition + Vector3.forward, 0.6f).OnComplete(()=>{
					DOVirtual.DelayedCall(6f, ()=> {
						tDoorRight.DOLocalMove(tDoorRight.eulerAngles.y == 0 ? tDoorRight.localPosition - Vector3.right : tDoorRight.localPosition - Vector3.forward, 0.6f);
					}, true);
				});
			}
			break;
		default:
			// Any other name containing "button" pairs with the object named with "ramp" in its
			// place, so "button2" pairs with "ramp2".
			if(name.Contains("button")) {
				trigger.GetComponent<Collider>().enabled = false;
				GameObject ramp = GameObject.Find(name.Replace("button", "ramp"));
				if(ramp) {
					trigger.gameObject.audio.Play();
					Transform button = trigger.gameObject.transform;
					// The button's trigger is disabled to stop repeats, and the button is parented
					// to the ramp so it rides along with it.
					button.GetComponent<TriggerParent>().enabled = false;
					button.parent = ramp.transform;
					float originalY = button.position.y;
					// The button sinks 0.5 units, and the ramp then moves to local Y
					// valueForParent and back over 3.2 seconds each way. After that the button
					// returns to its recorded world Y, goes back under the ramp's parent and gets
					// its triggers re-enabled.
					button.DOMoveY(button.position.y - 0.5f, 1f).SetEase(Ease.InExpo).SetDelay(0.1f).SetRecyclable().OnComplete(()=>{
						ramp.audio.Play();
						Transform tRamp = ramp.transform;
						tRamp.DOLocalMoveY(trigger.valueForParent, 3.2f).SetLoops(2, LoopType.Yoyo).SetRecyclable().OnComplete(()=>{
							button.DOMoveY(originalY, 0.6f).OnComplete(()=>{
								button.parent = ramp.transform.parent;
								button.collider.enabled = true;
								button.GetComponent<TriggerParent>().enabled = true;
							});
						});
					});
				}
			}
			break;
		}
	}

	public void OnGoToNextLevel() {
		levelstarted = false;
		// Kills every tween first so no callback fires during teardown.
		DOTween.KillAll();
		GUIManager.instance.saveLevelStats();
		GUIManager.instance.gameGUI.enabled = false;
		GUIManager.instance.enabled = false;
		GameObject[] Enemies = GameObject.FindGameObjectsWithTag("Enemy");
		for(int i = 0; i < Enemies.Length; i++) {
			Destroy(Enemies[i]);
		}
		GameObject[] destroyings = GameObject.FindGameObjectsWithTag("destroying");
		for(int i = 0; i < destroyings.Length; i++) {
			Destroy(destroyings[i]);
		}
		for(int i = 0; i < hazards.Count; i++) {
			if(hazards[i] && hazards[i].parent && hazards[i].parent.GetComponent<WSP_HRezBeamTurret>()) {
				hazards[i].parent.GetComponent<WSP_HRezBeamTurret>().destroyAll();
			}
		}
		GC.Collect();

		// Below index 8 the next scene is the current index plus 1 (5 goes to 6). Index 8 and
		// above wraps to 2.
		FadeTransition transition = new FadeTransition() {
			nextScene        = Application.loadedLevel < 8 ? Application.loadedLevel + 1: 2,
			fadedDelay       = 0.2f,
			fadeToColor      = Color.black
		};
		TransitionKit.instance.transitionWithDelegate(transition);
	}
}
