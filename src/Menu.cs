/*
 * Runs the main menu as a small state machine. Start initializes DOTween at 60 fps and moves from
 * INIT to MAIN, which builds the start button, the logo and a ball looping through the enemies to
 * "ive". The button or the "Start" input moves to LOAD_SCENE, which hides the enemies, shows the
 * loading object, kills tweens and after 1 second runs a ripple transition.
 */
using UnityEngine;
using Prime31.TransitionKit;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;


public class Menu : MonoBehaviour
{
    /// <summary>
    /// menuState begins at INIT, the enum's default value.
    /// </summary>
    private enum STATES { INIT, MAIN, LOAD_SCENE }
    public GameGUI gameGui;
    public Texture2D[] guiTextures;
    public Transform menuBall;

    private STATES menuState;
    private GameObject ive;

    public static bool dotweenInitialized = false;
    
    [SerializeField] private GameObject Loading;

    void Start()
    {
        if(!dotweenInitialized) {
            DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
            dotweenInitialized = true;

            Application.targetFrameRate = 60;
            QualitySettings.vSyncCount = 0;
        }

        ive = GameObject.Find("ive");
        ive.GetComponent<Animator>().SetBool("Grounded", true);
        OnGoTo(STATES.MAIN);
        MusicController.instance.ChangeMusic(string.Empty);
    }
    
    private void StartGame() {
        RippleTransition transition = new RippleTransition() {
            nextScene        = PlayerPrefs.GetInt("levelDone_1", -1) == 1 ? 2: 1,
            duration         = 2,
            amplitude        = 1500,
            speed            = 20,
        };
        TransitionKit.instance.transitionWithDelegate(transition);
    }
    
    private void menuInit()
    {
        gameGui.createImageButton("gameStart", 377, 446, 210, 90, guiTextures[1], delegate()
        {
            OnGoTo(STATES.LOAD_SCENE);
        });
        gameGui.createImage("logo", guiTextures[0], 158f, -100f, 688f, 446f);
        if(menuBall) {
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            // Each enemy position in turn, with ive's position last, so the array holds one more
            // entry than there are enemies.
            Vector3[] path = new Vector3[enemies.Length + 1];
            for(int i = 0; i < enemies.Length; i++) {
                path[i] = enemies[i].transform.position;
            }
            path[enemies.Length] = ive.transform.position;
            // Duration is enemies.Length/2 in integer division. With fewer than two enemies it is
            // 0, and the ball jumps.
            menuBall.DOPath(path, enemies.Length/2, PathType.CatmullRom, PathMode.Full3D)
                .SetLoops(-1, LoopType.Yoyo)
                .SetDelay(0.4f);
        }
    }
    
    void Update()
    {
        if(menuState == STATES.MAIN && Input.GetButtonUp("Start"))
		{
			OnGoTo(STATES.LOAD_SCENE);
		}
    }
            
    private void OnGoTo(STATES newState)
    {
        // Switches on the current state. Only INIT to MAIN and MAIN to LOAD_SCENE have side
        // effects, and every other call just stores the new state.
        switch(menuState)
        {
            case STATES.INIT:
                if(newState == STATES.MAIN)
                {
                    menuInit();
                }
                break;
            case STATES.MAIN:
                if(newState == STATES.LOAD_SCENE)
                {
                    gameGui.removeButton("gameStart");
                    GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
                    for(int i = 0; i < enemies.Length; i++) {
                        enemies[i].SetActive(false);
                    }
                    Loading.renderer.enabled = true;
                    Loading.audio.Play();
                    menuState = STATES.LOAD_SCENE;
                    // Stops the ball's endless loop before it is parked on ive. StartGame is
                    // invoked by name after 1 second.
                    DOTween.KillAll();
                    menuBall.position = ive.transform.position;
                    Invoke("StartGame", 1f);
                }
                break;
        }
        menuState = newState;
    }
}
