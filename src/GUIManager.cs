/*
 * Runs the in-level HUD and the menus built with GameGUI: a life bar and coin counter, a pause
 * menu, the story intro and the level selector with its upgrade panel. Awake loads saved coin and
 * upgrade progress from PlayerPrefs, Start builds the HUD, and Update refreshes the life bar and
 * toggles pause through PauseGame. Elements are created by string name and later shown, hidden,
 * updated or removed by that same name, so names must match across methods. Level completion flags
 * written by saveLevelStats decide which buttons CreateLevelSelector shows, and many sizes and
 * positions are animated with DOVirtual.Float tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31.TransitionKit;

using DG.Tweening;

public class GUIManager : MonoBehaviour
{
	/// <summary>
	/// The GUIStyle of the game.
	/// </summary>
	public GUISkin guiSkin;
	/// <summary>
	/// The animating game GUI.
	/// </summary>
	public GameGUI gameGUI;
	/// <summary>
	/// The number of coins in the level.
	/// </summary>
	[HideInInspector]
	public int coinsInLevel;
	/// <summary>
	/// the number of coins collected in the level.
	/// </summary>
	[HideInInspector]
	public int coinsCollected;
	/// <summary>
	/// the total number of coins the player has collected in the game.
	/// </summary>
	[HideInInspector]
	public int totalCoinsCollected;
	/// <summary>
	/// current player level
	/// </summary>
	[HideInInspector]
	public int currentPlayerLevel;
	/// <summary>
	/// next player level costs, in coins
	/// </summary>
	[HideInInspector]
	public int nextPlayerLevelCosts;
	/// <summary>
	/// The GUIManager instances of the game.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public static GUIManager instance;
	/// <summary>
	/// Cached in Start from the object tagged "Player"; Update and PauseGame read its current and
	/// max health.
	/// </summary>
	private Health playerHealth;
	/// <summary>
	/// The GUI textures
	/// </summary>
	public Texture2D[] guiTextures;
	/// <summary>
	/// The GUI progress elements of the game.
	/// </summary>
	private GameGUI.Progress lifeBar;
	/// <summary>
	/// lifeBar keeps the last percentage and visibility pushed to GameGUI, so Update only calls
	/// GameGUI when they change.
	/// </summary>
	private GameGUI.Progress energyBar;
	/// <summary>
	/// The label style for the GUI label element.
	/// </summary>
	[SerializeField]
	private GUIStyle coinsLabelStyle;
	//missile related
	private List<Throwing.Missile> missiles;

	private GameObject Player;

	/// <summary>
	/// Setting the static instance in Awake makes it available to other components' Start methods;
	/// defaults of level 1 and cost 10 apply when nothing has been saved.
	/// </summary>
	void Awake() {
		instance = this;
		totalCoinsCollected = PlayerPrefs.GetInt("totalCoinsCollected", 0);
		currentPlayerLevel = PlayerPrefs.GetInt("currentPlayerLevel", 1);
		nextPlayerLevelCosts = PlayerPrefs.GetInt("nextPlayerLevelCosts", 10);
	}

	void Start()
	{
		Player = GameObject.FindGameObjectWithTag("Player");
		// Counted once here, so coins spawned after Start are not part of the "collected/total"
		// label.
		coinsInLevel = GameObject.FindGameObjectsWithTag("Coin").Length;
		playerHealth = Player.GetComponent<Health>();
		lifeBar = gameGUI.createProgress ("lifeBar", guiTextures [0], guiTextures [1], 17, 8, 268, 65, 17, 8, 268, 65);
		coinsLabelStyle.alignment = TextAnchor.MiddleCenter;
		coinsLabelStyle.contentOffset = Vector2.zero;
		// The counter starts as "0/N"; addCoin rewrites it on each pickup.
		gameGUI.createLabel ("coins", "0/" + coinsInLevel.ToString (), 860, 14, 110, 67, coinsLabelStyle, 30);
	}
	/// <summary>
	/// Adds this level's coins to the running total, so calling it twice for one level adds them
	/// twice. The levelDone_ key uses the scene index and is read back by CreateLevelSelector.
	/// </summary>
	public void saveLevelStats()//do this only at the end of every level
	{
		totalCoinsCollected += coinsCollected;
		PlayerPrefs.SetInt ("levelDone_" + Application.loadedLevel.ToString (), 1);
		PlayerPrefs.SetInt ("totalCoinsCollected", totalCoinsCollected);
		PlayerPrefs.Save (); 
	}
	private void PauseGame(bool pause)
	{
		// Clearing the request flag keeps Update from toggling pause again on the next frame.
		if (PlayerMove.instance != null) {
			PlayerMove.instance.PlayerWantsToPause = false;
		}
		IveLevel.instance.paused = pause;
		if (pause) {
            DOTween.PauseAll();
            // Freezes time-scaled updates and movement while the menu is open; the resume branch
            // sets it back to 1.
            Time.timeScale = 0;
			gameGUI.setProgressVisible("lifeBar", false);			
			gameGUI.setLabelVisible("coins", false);
		} else {
            DOTween.PlayAll();
            Time.timeScale = 1;
			// After resuming, the life bar shows while health is below full.
				gameGUI.setProgressVisible("lifeBar", playerHealth.currentHealth != playerHealth.maxHealth);			
			// The coin label stays hidden after resume until at least one coin has been picked up,
			// matching addCoin.
			if(coinsCollected > 0){
				gameGUI.setLabelVisible("coins", true);
			}
		}
		// These names must match the elements created in createPauseMenu.
		gameGUI.setImageVisible ("blackPauseBG", pause);
		gameGUI.setImageVisible ("pauseBG", pause);
		gameGUI.setLabelVisible ("pauseTitle", pause);
		gameGUI.setButtonEnabled ("exitToBelRoom", pause);
		gameGUI.setButtonEnabled ("exitToMainMenu", pause);
		gameGUI.setButtonEnabled ("resumeGame", pause);
		gameGUI.setButtonEnabled ("muteMusic", pause);
		if (PlayerMove.instance != null) PlayerMove.instance.canControl = !pause;
	}

	/// <summary>
	/// Disabling the GUI and this component stops further input and frame updates while the scene
	/// changes. Killing all tweens and restoring time scale undoes any pause state before the
	/// ripple transition loads scene index nLevel.
	/// </summary>
	private void exitLevelAndLoad(int nLevel)
	{
		gameGUI.enabled = false;
		this.enabled = false;
		DOTween.KillAll ();
		Time.timeScale = 1;
		RippleTransition rt = new RippleTransition();
		rt.nextScene = nLevel;
		rt.duration = 2f;
		rt.amplitude = 1500f;
		rt.speed = 20f;
		TransitionKit.instance.transitionWithDelegate( rt );
	}
	/// <summary>
	/// Creates the pause menu GUI elements.
	/// </summary>
	public void createPauseMenu()
	{
		// Every pause element is created hidden or disabled; PauseGame shows and enables them
		// together.
		gameGUI.createImage ("blackPauseBG", Resources.Load<Texture2D> ("GUI/black"), 
		                     0, 0, GameGUI.WIDTH, GameGUI.HEIGHT);
		gameGUI.setImageVisible ("blackPauseBG", false);
		gameGUI.createImage ("pauseBG", Resources.Load<Texture2D> ("GUI/window"), 
		                     91, 57, 777, 430);
		gameGUI.setImageVisible ("pauseBG", false);
		gameGUI.createLabel ("pauseTitle", "Pause", 448, 80, 144, 37, coinsLabelStyle, 35);
                
                // Buttons copy the coin label style, so they share its font and alignment and only
                // swap backgrounds.
                GUIStyle pauseButtonStyle = new GUIStyle(coinsLabelStyle);
 		pauseButtonStyle.normal.background = Resources.Load<Texture2D>("GUI/btnOrange");
		gameGUI.createStyleButton ("exitToBelRoom", 333, 160, 331, 61, "Exit to BEL Room", pauseButtonStyle, 35,
			delegate() {
				exitLevelAndLoad(2);
			}
		);
		gameGUI.setButtonEnabled ("exitToBelRoom", false);
		gameGUI.createStyleButton ("exitToMainMenu", 333, 237, 331, 61, "Exit to Main Menu", pauseButtonStyle, 35,
			delegate() {
				exitLevelAndLoad(0);
			}
		);
		gameGUI.setButtonEnabled ("exitToMainMenu", false);

		GUIStyle resumeStyle = new GUIStyle(pauseButtonStyle);
		resumeStyle.normal.background = Resources.Load<Texture2D> ("GUI/blueButton");
		gameGUI.createStyleButton ("resumeGame", 177, 349, 246, 60, "Resume", resumeStyle, 35,
			delegate() {
				PauseGame(false);
			});
		gameGUI.setButtonEnabled ("resumeGame", false);

		// The caption shows the music state at creation time; the click handler toggles playback
		// and then re-reads isPlaying to refresh the caption.
		gameGUI.createStyleButton ("muteMusic", 477, 349, 246, 60, 
		                           MusicController.instance.audioSource.isPlaying? "Music On" : "Music Off",  resumeStyle, 35,
			delegate() {
				if(MusicController.instance.audioSource.isPlaying){
					MusicController.instance.audioSource.Pause();
				}
				else{
					MusicController.instance.audioSource.Play();
				}
				gameGUI.updateButton ("muteMusic", MusicController.instance.audioSource.isPlaying? "Music On" : "Music Off");
			});
		gameGUI.setButtonEnabled ("muteMusic", false);

	}

	/// <summary>
	/// Builds the story dialog for level.storyParts and slides it in: the character moves x from
	/// -100 to 5 over 2 s, the dialog background moves x from 600 to 350 over 1 s, and the label
	/// grows from zero size to 474x172 over 1.6 s.
	/// </summary>
	public void CreateStory(IveLevel level)
	{
		GUIStyle storyStyle = new GUIStyle (coinsLabelStyle);
		storyStyle.normal.background = null;
		storyStyle.wordWrap = true;
		storyStyle.alignment = TextAnchor.MiddleCenter;
		storyStyle.margin = new RectOffset(10, 10, 10, 10);
		gameGUI.createStory ("levelStory", level.storyParts,true, 388, 322, 474, 172, storyStyle,  600, 307, 597, 235,
		                     Resources.Load<Texture2D>("GUI/messagebg"), 
		                     delegate() {
								// This callback replays only the label's width growth and font
								// scaling, from 0 to full, over 1.6 s.
								AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("click2"), Vector3.zero, 0.6f);
								Rect r = new Rect(388, 322, 474, 172);
								DOVirtual.Float(0, 1, 1.6f, delegate(float v) {
									r.width = 474 * v;
									gameGUI.updateStoryLabelRect( "levelStory", r );
									gameGUI.updateStoryLabelFontSize("levelStory",(int) (storyStyle.fontSize*v));
								});
							 }, 
			delegate() {
				// Shrinks the label to zero over 0.6 s at half the font size, scaling size and
				// font together.
				Rect r = new Rect(388, 322, 474, 172);
				DOVirtual.Float(1, 0, 0.6f, delegate(float v) {
					r.width = 474 * v;
					r.height = 172 * v;
					gameGUI.updateStoryLabelRect( "levelStory", r );
					gameGUI.updateStoryLabelFontSize("levelStory",(int) (storyStyle.fontSize/2*v));
				});
				// LevelStart is called right after the shrink tween is scheduled, so the level
				// begins while the shrink is still playing.
				level.LevelStart ();
			},
		     "Jump",
		     -100, 182, 337, 360, 
		     Resources.Load<Texture2D> ("GUI/tvbot"));
		// The tween delegates capture these Rect locals and mutate them on every step before
		// pushing them to GameGUI.
		Rect charRect = new Rect(-100, 182, 337, 360);
		DOVirtual.Float (-100, 5, 2f, delegate(float v) {
			charRect.x = v;
			gameGUI.updateStoryCharacterRect( "levelStory", charRect ); 
		});
		Rect bgRect = new Rect (600, 307, 597, 235);
		DOVirtual.Float (600, 350, 1f, delegate (float v) {
			bgRect.x = v;
			gameGUI.updateStoryDialogRect( "levelStory", bgRect ); 
		});
		Rect labelRect = new Rect (388, 322, 474, 172);
		DOVirtual.Float (0, 1, 1.6f, delegate (float v) {
			labelRect.width = 474 * v;
			labelRect.height = 172 * v;
			gameGUI.updateStoryLabelRect( "levelStory", labelRect );
		});
	}

	/// <summary>
	/// Builds up to eight level buttons in a grid, a window that grows in, and, after 1.1 s, the
	/// play and upgrade buttons. The chosen level is kept in PlayerPrefs "selectedLevel" and used
	/// as the scene index to load.
	/// </summary>
	public void CreateLevelSelector()
	{
		GUIStyle auxStyle = new GUIStyle (coinsLabelStyle); 
		auxStyle.normal.textColor= Color.white;
		auxStyle.alignment = TextAnchor.MiddleCenter;
		// The window starts at zero size and is enlarged by the tween near the end of this method.
		gameGUI.createImage ("window", Resources.Load<Texture2D> ("GUI/window"), 
		                     7, 13, 0, 0);

		int row = 0;
		int col = 0;
		// Stays 1, so only the level 1 button starts with the green background.
		int nextLevel = 1;
		Texture2D bgGreen = Resources.Load<Texture2D>("GUI/bigButtonGreen");
		Texture2D bgBlue = Resources.Load<Texture2D>("GUI/bigButton");

		int max_level = 0;
		for (int i = 1; i < 9; i++) {
			// Level 2 always counts as done; others count once saveLevelStats has stored their
			// flag.
			bool levelDone = i == 2 || PlayerPrefs.GetInt("levelDone_"+i.ToString(), -1) > -1;
			if(levelDone){
				max_level = i;
			}

			string sLevelName = string.Empty;
			// A level is shown if it is 1 or 2, done, or right after the highest done level so
			// far. With levels 3 and 4 done, max_level reaches 4, level 5 is shown, and level 6 is
			// skipped unless it is done.
			if((i <= 2 || levelDone || i <= max_level + 1) == false){
				continue;
			}
			switch(i)
			{
				default: sLevelName = "Level "+i.ToString(); break;
				case 1: sLevelName = "Tutorial"; break;
				case 2: sLevelName = "BEL Core"; break;
				case 8: sLevelName = "Survival"; break;
			
			}
			// A fresh copy per iteration lets each click delegate capture its own level number.
			int lvl = i;
			if (nextLevel == i) {
				auxStyle.normal.background = bgGreen;
			} else {
				auxStyle.normal.background = bgBlue;
			}
			// Example: col 0, row 0 places a button at (77, 72); col 2 on that row places it at
			// (477, 72).
			gameGUI.createStyleButton ("level" + i.ToString (), 77 + (200 * col), 72 + (150 * row), 175, 136, sLevelName, new GUIStyle(auxStyle),
			                           23,  
			                           delegate() {
				AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("click1"), Vector3.zero, 0.6f);
				// The previously selected button is turned blue and the clicked one green;
				// clicking the already selected level does nothing.
				int currentLevel = PlayerPrefs.GetInt ("selectedLevel", 1);
				if (currentLevel == lvl) {
					return;
				}
				GUIStyle resetPrevStyle = new GUIStyle (auxStyle);
				resetPrevStyle.normal.background = bgBlue;
				gameGUI.updateButton ("level" + currentLevel.ToString (), resetPrevStyle);
				GUIStyle newStyle = new GUIStyle (auxStyle);
				newStyle.normal.background = bgGreen;
				gameGUI.updateButton ("level" + lvl.ToString (), newStyle);
				PlayerPrefs.SetInt ("selectedLevel", lvl);
			});
			// Buttons start disabled and are enabled one by one by the delayed reveal below.
			gameGUI.setButtonEnabled ("level" + lvl.ToString (), false);
			col++;
			// After the fourth level the grid moves to the second row.
			if (i == 4) {
				row++;
				col = 0;
			}
		}
		// Resetting the selection to 1 matches the green level 1 button set above.
		PlayerPrefs.SetInt ("selectedLevel", 1);
		Rect rWindow = new Rect (7, 13, 0, 0);
		DOVirtual.Float (0, 100, 0.9f, delegate(float v) {
			// v runs 0 to 100, so at v = 50 the window is 469x260 and at 100 it is the full
			// 938x520.
			rWindow.width = 938 * v / 100;
			rWindow.height = 520 * v / 100;
			gameGUI.updateImage ("window", rWindow);
		});
		AudioClip click2 = Resources.Load<AudioClip>("click2");
		DOVirtual.DelayedCall (1.1f,
		                       delegate() {
			for (int i = 1; i < 9; i++) {
				//animate
				int lvl = i;
				// Level i appears 0.1*i s after the 1.1 s delay, with a louder click each time:
				// level 8 at 0.8 s with volume 0.72.
				DOVirtual.DelayedCall(0.1f * i, delegate() {
					gameGUI.setButtonEnabled ("level" + lvl.ToString (), true);
					AudioSource.PlayClipAtPoint(click2, Vector3.zero, 0.09f*lvl);
				});
			}
			gameGUI.createImageButton ("levelStart", 684, 440, 0, 0, Resources.Load<Texture2D> ("GUI/btnPlay"),
			                           delegate() {
				AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("click1"), Vector3.zero, 0.6f);
				// The selected level number is used directly as the scene index for the
				// transition.
				int nLevel = PlayerPrefs.GetInt ("selectedLevel");
				RippleTransition rt = new RippleTransition ();
				rt.nextScene = nLevel;
				rt.duration = 2f;
				rt.amplitude = 1500f;
				rt.speed = 20f;
				TransitionKit.instance.transitionWithDelegate (rt);
				gameGUI.enabled = false;
				this.enabled = false;
			});
			Rect rStart = new Rect (684, 440, 227, 56);
			DOVirtual.Float (0, 100, 1.3f, delegate(float v) {
				rStart.width = 227 * v / 100;
				rStart.height = 56 * v / 100;
				gameGUI.updateButton ("levelStart", rStart);
			});
			Rect rUpgrade = new Rect(77, 440, 175,  54);
			GUIStyle upgradeStyle = new GUIStyle(coinsLabelStyle);
			upgradeStyle.normal.background = Resources.Load<Texture2D>("GUI/blueButton");
			gameGUI.createImageButton("upgradeButton", 77, 440, 0, 0, Resources.Load<Texture2D>("GUI/upgrade"),
		          delegate() {
              			 AudioSource.PlayClipAtPoint(click2, Vector3.zero, 0.666f);
              			 // While the upgrade panel is open, the level, play and upgrade buttons
              			 // are disabled; closeUpgrades removes the panel elements by name and
              			 // re-enables them.
              			 gameGUI.setButtonEnabled("upgradeButton", false);
               			 gameGUI.setButtonEnabled("levelStart", false);
               			 for(int i = 1; i < 9; i++)
                   			gameGUI.setButtonEnabled ("level" + i.ToString (), false);
               			gameGUI.createImageButton("closeUpgrades", 684, 440, 227, 56, Resources.Load<Texture2D>("GUI/closeUpgrades"),
                   		delegate() {
                   			 gameGUI.removeButton( "closeUpgrades" );
                   			 gameGUI.removeButton( "useUpgradeButton" );
                   			 gameGUI.removeLabel( "labelCoins" );
                   			 gameGUI.removeLabel( "currentPlayerLevel" );
                   			 gameGUI.removeLabel( "nextPlayerLevelCosts" );
                   			 gameGUI.removeImage( "upgradeBackground" );
                   			 AudioSource.PlayClipAtPoint(click2, Vector3.zero, 0.666f);
							 gameGUI.setButtonEnabled("levelStart", true);
                   			 for(int i = 1; i < 9; i++)
                   				 gameGUI.setButtonEnabled ("level" + i.ToString (), true);
                   			 gameGUI.setButtonEnabled("upgradeButton", true);
               			});
               			 gameGUI.createImage("upgradeBackground", Resources.Load<Texture2D>("GUI/windowUpgrade"), 0, 0, GameGUI.WIDTH, GameGUI.HEIGHT);
               			 gameGUI.createButton("useUpgradeButton", new Rect(230, 402, 283, 51),
		                             delegate() {
			                             AudioSource.PlayClipAtPoint(click2, Vector3.zero, 0.666f);
			                             // Example: 25 coins at cost 10 and level 1 become 15
			                             // coins, cost 20 and level 2; each purchase raises the
			                             // price by 10. The values are saved right away and the
			                             // three labels refreshed.
			                             if(totalCoinsCollected >= nextPlayerLevelCosts)
			                             {
				                             totalCoinsCollected = System.Math.Max(0, totalCoinsCollected - nextPlayerLevelCosts);
				                             nextPlayerLevelCosts += 10;
				                             currentPlayerLevel++;
				                             PlayerPrefs.SetInt ("totalCoinsCollected", totalCoinsCollected);
				                             PlayerPrefs.SetInt("currentPlayerLevel", currentPlayerLevel);
				                             PlayerPrefs.SetInt("nextPlayerLevelCosts", nextPlayerLevelCosts);
				                             PlayerPrefs.Save();
				                             gameGUI.updateLabel( "currentPlayerLevel", "Current Level: "+currentPlayerLevel.ToString());
								     		 gameGUI.updateLabel( "nextPlayerLevelCosts", "Costs: "+nextPlayerLevelCosts.ToString());
				                             gameGUI.updateLabel( "labelCoins", "Robot pieces: " + totalCoinsCollected.ToString()  );
			                             }
		                             });
               			 GUIStyle fontStyle = new GUIStyle();
               			 fontStyle.alignment = TextAnchor.MiddleCenter;
               			 fontStyle.font = Resources.Load<Font>("Hero");
	               		 fontStyle.normal.textColor = Color.white;
               			 gameGUI.createLabel( "labelCoins", "Robot pieces: " + totalCoinsCollected.ToString(),
               						238, 288, 312, 32, fontStyle,34, true  );
                		 gameGUI.createLabel( "currentPlayerLevel", "Current Level: "+currentPlayerLevel.ToString(), 384, 58, 297, 22, fontStyle, 39, true  );
               			 gameGUI.createLabel( "nextPlayerLevelCosts", "Costs:"+nextPlayerLevelCosts.ToString(), 246, 361, 256, 24, fontStyle, 39, true  );
					});
			DOVirtual.Float (0, 100, 1.777f, delegate(float v) {
				rUpgrade.width = 175 * v / 100;
				rUpgrade.height = 54 * v / 100;
				gameGUI.updateButton ("upgradeButton", rUpgrade);
			});
		
		});
	}

	// Update is called once per frame
	void Update ()
	{
		// The life bar is left unchanged while paused.
		if(!IveLevel.instance.paused)
		{
			// Health is turned into a percentage clamped at zero; 30 of 120 gives 25.
			short percentLife = (short)System.Math.Max(0, playerHealth.currentHealth * 100 / playerHealth.maxHealth);
			if(lifeBar.value != percentLife)
			{
				lifeBar.value = percentLife;
				gameGUI.updateProgress( "lifeBar", percentLife );
				// The bar is shown only below 100 percent, and visibility is changed only when it
				// differs from what lifeBar recorded.
				if(lifeBar.visible != percentLife < 100)
				{
					gameGUI.setProgressVisible("lifeBar", percentLife < 100);			
				}
			}
		}
		// Pause can only toggle once the level has started; a request from PlayerMove, the Start
		// button on either input, or Escape flips the current state.
		if(IveLevel.instance.levelstarted 
		   && (
				(PlayerMove.instance != null && PlayerMove.instance.PlayerWantsToPause)
				|| Input.GetButtonUp("Start") || Input.GetKeyUp(KeyCode.Escape) 
				|| Moga_Input.GetButtonUp("Start")
		   ))
		{
			PauseGame(!IveLevel.instance.paused);
		}
	}
	public void addCoin()
	{		
		// The label starts hidden or stays hidden after resume until the first coin; collecting it
		// shows "1/N".
		coinsCollected++;
		gameGUI.updateLabel( "coins", coinsCollected.ToString()+"/"+coinsInLevel.ToString() );
		if( coinsCollected == 1 )
		{
			gameGUI.setLabelVisible("coins", true);
		}
	}

}
