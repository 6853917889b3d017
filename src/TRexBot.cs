/*
 * Runs a boss fight as a state machine. A child trigger named BossStart plays a scripted intro
 * sequence that locks the arena; when it finishes, the boss enters FIREFLAMING and the music
 * changes. Update then cycles FIREFLAMING, SHOOTING and COMBAT_IDLE on timers, and randomly picks
 * the next move. OnSetPositionForChangeState tweens the boss into place first, and its tween
 * callback calls OnChangeState. Vulcan bullets come from a pool and report hits back through
 * TriggerParent to HandleChildCollides. At zero health the boss switches to DEAD, disables itself
 * and opens the level exit.
 */
using System;
using UnityEngine;

using DG.Tweening;

public class TRexBot : MonoBehaviour {

    const float vulcanHitDelay = 0.1f;
    const float flameDuration = 1.5f;
    const float shootDuration = 6.0f;
    const float combatIdleTime = 0.7f;
    const float afterJumpWait = 0.4f;

    private enum TRexBotStates{INTRO, IDLE, JUMP, SHOOTING, FIREFLAMING, COMBAT_IDLE, DEAD};
    
    /// <summary>
    /// Local-space muzzle offsets for each arm. Bullets spawn here, alternating sides. leftArm also
    /// places vulcan sounds.
    /// </summary>
    private Vector3 leftArm = new Vector3(1.414901f, 4.723134f, 3.645081f);
    private Vector3 rightArm = new Vector3(-1.372319f, 4.816597f, 3.659791f);
    private Vector3 bulletRotation = new Vector3(8.948361f, 0.0f, -6.360496E-07f);

    /// <summary>
    /// Toggled after every shot so consecutive bullets alternate arms.
    /// </summary>
    private bool useLeftArm = true;
    private TRexBotStates state = TRexBotStates.IDLE;

    
    public AudioClip[] sounds;
    
    public Transform fireSpry; 
    
    public Transform vulcanMuzzle;
    public Transform vulcanProjectile;
    public Transform vulcanImpact;
    
    public Transform tPlayer;
    public Transform tBarrier;
    public Transform tLevelExit;
    public Transform tWoodBoxesWall;
    public Transform tBossWall;
    
    public ParticleSystem leftPfx;
    public ParticleSystem rightPfx;
    public Animation _animation;

    public AudioClip[] vulcanSound;

    public TriggerParent LevelExitTrigger;
    public Health health;
    public GUIManager gui;
    
    private PlayerMove playerMove;
    private Health playerHealth;
    private DealDamage dealDamage;
    private AudioSource sfx;
    /// <summary>
    /// Zero means no vulcan sound has played yet, so the first request always plays.
    /// </summary>
    private float lastSound = 0.0f;
    private float lastVulcanShot = 0.0f;
    private Transform tTransform;
    
    /// <summary>
    /// Time the current state was entered. The duration constants are measured from it.
    /// </summary>
    private float lastStateTime;
    
    private Sequence bossSequence;
    private CameraFollow cf;
    private GameGUI.Progress lifeBar;
    /// <summary>
    /// Latest movement or shake tween. VulcanShot checks it so a shake never starts while a move is
    /// still playing.
    /// </summary>
    private Tween currentTween;
    
    private void Start()
    {
        playerMove = tPlayer.GetComponent<PlayerMove>();            
        playerHealth = tPlayer.GetComponent<Health>();                
        sfx = gameObject.AddComponent<AudioSource>();
        dealDamage = gameObject.GetComponent<DealDamage>();
        cf = Camera.main.GetComponent<CameraFollow>();        
        sfx.volume = 1.0f;  
        sfx.playOnAwake = false;
        // Only sounds[0] and sounds[1] are used, so both entries must exist.
        sfx.clip = sounds[0];                        
        tTransform = transform;
    }
    
    void OnTriggerEnter(Collider other)
    {              
        if(other.tag == "Player" && playerHealth.currentHealth > 0)
        {
            // Fires on contact with the boss's own collider, but only while the player is still
            // alive.
            dealDamage.Attack(tPlayer.gameObject, 2, -2.0f, 10.0f);
        }
    }
    
    void HandleChildCollides(TriggerParent hTrigger)
    {
        if (hTrigger == null || hTrigger.hitObject == null)
        {
            return;
        }
        Transform tTrigger = hTrigger.transform;

        if (tTrigger == null)
        {
            return;
        }
        
        // Bullets are retagged before being despawned. VulcanShot's flight callback despawns only
        // bullets not tagged "destroying". The impact effect appears whatever was hit, but only
        // the player takes damage.
        if (tTrigger.tag == "EnemyBullet") //its a bullet
        {
            tTrigger.tag = "destroying";
            DOTween.Kill(tTrigger);
            if (hTrigger.hitObject.tag == "Player")
            {                
                playerHealth.GetDamage(2);
            }
            Transform tImpact = F3DPool.instance.Spawn(vulcanImpact, tTrigger.position, Quaternion.identity, null);
            DOVirtual.DelayedCall(0.9f, () => F3DPool.instance.Despawn(tImpact));
            VulcanSoundPlay(vulcanSound[UnityEngine.Random.Range(0, vulcanSound.Length - 1)]);
            F3DPool.instance.Despawn(tTrigger);
        }
        else if (hTrigger.name == "BossStart") //boss enable
        {
            // Disabling the trigger makes the intro run once. The boss wall collider and the box
            // wall then shut the player into the arena.
            if (hTrigger.hitObject.tag == "Player")
            {
                hTrigger.gameObject.SetActive(false);
                BossStart();
                tBossWall.collider.enabled = true;
                tWoodBoxesWall.gameObject.SetActive(true);
            }            
        }
    }
    
    /// <summary>
    /// Both entry points forward to the same handler.
    /// </summary>
    void OnTriggerEnterFor(TriggerParent hTrigger)
    {
        HandleChildCollides(hTrigger);
    }
    
    void OnTriggerChild(TriggerParent hTrigger)
    {
        HandleChildCollides(hTrigger);
    }
    
    private void BossStart()
    {
        // Steps run one after another. The camera pans, the player turns and walks to a fixed
        // spot, the camera swoops, and the barrier opens. The boss then walks in while the camera
        // follows, and on arrival the wood boxes explode and the barrier closes.
        bossSequence = DOTween.Sequence();
        playerMove.Deactivate();
        cf.enabled = false;
        bossSequence.Append(cf.transform.DOMoveX(550.0f, 0.6f));
        sfx.Play();
        bossSequence.Append(tPlayer.DORotate(Vector3.up * 90.0f, 0.4f));
        bossSequence.Append(tPlayer.DOMove(new Vector3(548.8205f, -7.292543f, 0.62f), 1.0f).OnComplete(() => 
        {
            playerMove.animator.CrossFade("Idle", 0.1f);    
        }));        
        bossSequence.Append(cf.transform.DOMove(new Vector3(577f, -5.132543f, -12.0f), 4.0f).SetEase(Ease.OutExpo));
        bossSequence.Append(tBarrier.DOLocalRotate(Vector3.back * 90.0f, 3.0f).OnStart(() => 
		{
			tBarrier.GetComponent<AudioSource>().Play();
		}).OnComplete(() => 
        {
            sfx.clip = sounds[1];
            sfx.volume = 0.4f;
            sfx.Play();
        }));
        bossSequence.Append(tTransform.DOMove(new Vector3(559.5f, -7.7f, -1.0f), 6.0f).OnStart(()=> {       
            _animation.Play("walk");
            AudioSource barrierSource = tBarrier.GetComponent<AudioSource>();
            barrierSource.clip = sounds[0];
            barrierSource.loop = true;
            barrierSource.pitch = 2.0f;
            barrierSource.volume = 1.0f;
            barrierSource.Play();
            // Started separately, so it runs alongside the walk rather than as a step of the
            // sequence.
            cf.transform.DOMoveX(560.0f, 5.0f).SetEase(Ease.InOutBack);      
        }).OnComplete(() => 
        {
            GameObject[] triggers = GameObject.FindGameObjectsWithTag("Trigger");
    		for (int k = 0; k < triggers.Length; k++)
    		{
    			if (triggers[k].name == "WoodBox")
    			{
    				SplitMeshIntoTriangles splitMesh = triggers[k].GetComponent<SplitMeshIntoTriangles>();
    				if (splitMesh != null)
    				{
                        splitMesh.Explode();
    				}
    			}
    		}
            tBarrier.GetComponent<AudioSource>().Stop();
            tBarrier.DOLocalRotate(Vector3.zero, 1.0f).SetEase(Ease.InOutBack);
        }));
        bossSequence.OnComplete(() => 
        {
            OnChangeState(TRexBotStates.FIREFLAMING);
            MusicController.instance.ChangeMusic("boss");
        });
        // Set before Play. In INTRO, Update checks only health, because lifeBar does not exist
        // until OnChangeState leaves INTRO.
        state = TRexBotStates.INTRO;
        bossSequence.Play();
    }
    
    private void OnChangeState(TRexBotStates newState)
    {
        // Runs only on the first transition out of INTRO. It returns control to the player and
        // camera, and creates the life bar that Update refreshes.
        if(state == TRexBotStates.INTRO)
        {            
            playerMove.Activate();
            cf.enabled = true;
            lifeBar = gui.gameGUI.createProgress("t-rex-life", gui.guiTextures[0], Resources.Load<Texture2D>("GUI/elifeBar"), 322f, 397f, 301f, 47f, 322f, 397f, 301f, 47f, 100, true);
        }
        switch (newState)
        {
            case TRexBotStates.FIREFLAMING:
                _animation.CrossFade("attack1", 0.1f);
                fireSpry.gameObject.SetActive(true);
                break;
            case TRexBotStates.SHOOTING:                
                _animation.CrossFade("idle", 0.1f);
                fireSpry.gameObject.SetActive(false);
                // Backdating by one delay lets the first vulcan shot fire on the next frame
                // instead of a full delay later.
                lastVulcanShot = Time.time - vulcanHitDelay;
                break;
            case TRexBotStates.DEAD:
                DOTween.Kill(tTransform);                
                LevelExitTrigger.collider.isTrigger = true;
                collider.isTrigger = false;
                health.enabled = false;
                LevelExitTrigger.enabled = true;
                gui.gameGUI.removeProgress("t-rex-life");
                playerMove.Deactivate();
                cf.enabled = false;
                fireSpry.gameObject.SetActive(false);
                _animation.Stop();
                // Disabling the component stops Update. The rest of this case runs through tween
                // callbacks: the camera pans, the barrier swings open, and then the player regains
                // control and the exit trigger is enabled.
                enabled = false;
                tag = "Untagged";
                gameObject.layer = 0;

                cf.transform.DOMove(new Vector3(583.6f, -3.75f, -15.0f), 3.3f).OnStart(()=> 
                {

                    cf.transform.DORotate(Vector3.zero, 1.5f);
                }).OnComplete(() => 
                {                      
                    tBarrier.GetComponent<AudioSource>().Play();
                    tBarrier.DOLocalRotate(Vector3.back * 90.0f, 2.0f).SetEase(Ease.InOutCubic).OnComplete(() =>
    				{
                        playerMove.Activate();
                        cf.enabled = true;
                        tLevelExit.collider.isTrigger = true;
                        LevelExitTrigger.enabled = true;
    				});
                });                
                break;
        }
        // Recorded last, so every branch above starts its timer from this moment.
        lastStateTime = Time.time;
        state = newState;
    }
    
    private void OnSetPositionForChangeState(TRexBotStates nextState)
    {        
        Vector3 tPos;
        float middle;
        float distance;
        switch (nextState)
        {
            case TRexBotStates.JUMP:
                tPos = tTransform.position;
                // Depth above 10 means the boss stands on the raised back position. It hops
                // forward to x 560 and calls OnChangeState as the drop to z 0 begins, not when it
                // lands. From the front it leaps to 572 and then to (580, -7.7, 19), so jumps
                // alternate between the two spots.
                if (tPos.z > 10)
                {
                    _animation.CrossFade("attack2", 0.1f);                    
                    currentTween = tTransform.DOMove(new Vector3(560.0f, 2.0f, 4.4f), combatIdleTime).SetEase(Ease.OutBounce).OnComplete(()=> 
                    {                        
                        tTransform.DOMove(new Vector3(560.0f, -7.7f, 0.0f), combatIdleTime).SetEase(Ease.InBounce);
                        OnChangeState(nextState);
                    });                    
                }
                else
                {
                    currentTween = tTransform.DOMove(new Vector3(572.0f, 2.0f, 6.8f), combatIdleTime).OnStart(()=>
                    {
                        _animation.CrossFade("attack2", 0.1f);
                        tTransform.DORotate(Vector3.up * 230.0f, 1.0f);
                    }).OnComplete(()=> 
                    {
                        currentTween = tTransform.DOMove(new Vector3(580.0f, -7.7f, 19.0f), 1.0f).OnComplete(()=> 
                        {                        
                            OnChangeState(nextState);
                        });  
                        _animation.CrossFade("attack1", 0.3f);
                    });
                }
                break;
            case TRexBotStates.SHOOTING:
            case TRexBotStates.FIREFLAMING:
                // The boss steps 6 units along x toward the player, kept within 550 to 570, and
                // faces 90 degrees (+x) or 270 degrees (-x). For example, from x 566 with the
                // player at 575, the target is 572, clamped to 570.
                middle = tTransform.position.x;
                float endRot = 270.0f;
                distance = Vector3.Distance(tTransform.position, tPlayer.position);
                _animation.CrossFade("walk", 0.1f);
                
                if (tPlayer.position.x > middle)
                {
                    middle += 6.0f;
                    endRot = 90.0f;
                }
                else
                {
                    middle -= 6.0f;
                }
                
                middle = Mathf.Clamp(middle, 550.0f, 570.0f);
                if (distance > 3.0f)
                {
                    // Duration is half the distance to the player, not to the target; 10 units
                    // takes 5 seconds. Within 3 units it only turns.
                    currentTween = tTransform.DOMove(new Vector3(middle, -7.7f, 0.0f), distance / 2.0f).OnStart(()=> 
    		        {
    		            tTransform.DORotate(Vector3.up * endRot, 0.6f);
    		        }).OnComplete(()=> 
                   {                    
                       OnChangeState(nextState);
                   });
                }
                else
                {                    
                    currentTween = tTransform.DORotate(Vector3.up * endRot, 0.6f).OnComplete(()=> 
                    {
                         OnChangeState(nextState);
                    });
                }
                break;            
        }
    }
    
    void Update () 
    {
        // IDLE marks a repositioning tween in flight. Update stays inert until that tween's
        // callback calls OnChangeState, so health is not checked meanwhile.
        if(state == TRexBotStates.IDLE || state == TRexBotStates.DEAD)
        {
            return;
        }

        if (state != TRexBotStates.DEAD && health.currentHealth <= 0)
        {
            OnChangeState(TRexBotStates.DEAD);
            return;
        }
        
        if (state == TRexBotStates.FIREFLAMING || state == TRexBotStates.COMBAT_IDLE || state == TRexBotStates.JUMP || state == TRexBotStates.SHOOTING)
        {
            // Percentage of remaining health, floored at zero; for example, 37 of 50 gives 74. The
            // label is pushed only when the value changes.
            short newValue = (short)Math.Max(0, health.currentHealth * 100 / health.maxHealth);
            if (newValue != lifeBar.value)
            {
                lifeBar.value = newValue;
                gui.gameGUI.updateProgress("t-rex-life", newValue);
            }
        }
        
        switch (state)
        {
            case TRexBotStates.COMBAT_IDLE:
                if (Time.time - lastStateTime > combatIdleTime)
                {
                    // Switching to IDLE first stops this branch from firing again while the move
                    // tween plays.
                    state = TRexBotStates.IDLE;
                    // Random.Range(0, 100) returns 0 to 99, so "> 50" holds for 49 values. Flame
                    // comes out about 24 percent of the time, jump 25 and shooting 51.
                    if(UnityEngine.Random.Range(0, 100) > 50)
                    {
                        if(UnityEngine.Random.Range(0, 100) > 50)
                        {
                            OnSetPositionForChangeState(TRexBotStates.FIREFLAMING);
                        }
                        else
                        {
                            OnSetPositionForChangeState(TRexBotStates.JUMP);
                        }
                    }
                    else
                    {
                        OnSetPositionForChangeState(TRexBotStates.SHOOTING);
                    }
                    return;
                }
                break;
            case TRexBotStates.FIREFLAMING:
                if (Time.time - lastStateTime > flameDuration)
                {
                    OnChangeState(TRexBotStates.SHOOTING);
                    return;
                }
                else
                {
                   float distance = Vector3.Distance(tTransform.position, tPlayer.position);
                   if (distance < 7.0f)
                   {
                       // Only a player in front is hurt: facing 270 (-x) the player is to the
                       // left, facing 90 (+x) to the right.
                       if ((tTransform.eulerAngles.y > 180.0f && tTransform.position.x > tPlayer.position.x) || 
                           (tTransform.eulerAngles.y < 180.0f && tTransform.position.x < tPlayer.position.x))
                       {
                           dealDamage.Attack(tPlayer.gameObject, 3, 2.0f, 10.0f);
                       }
                   }
                }
                break;
            case TRexBotStates.SHOOTING:
                if (Time.time - lastStateTime > shootDuration)
                {
                    OnChangeState(TRexBotStates.COMBAT_IDLE);
                    return;
                }
                else
                {
                    // At most one shot per vulcanHitDelay, though a slow frame still fires only
                    // once.
                    if (Time.time - lastVulcanShot > vulcanHitDelay)
                    {                
                        VulcanShot();                        
                    }
                }
                break;
            case TRexBotStates.JUMP:
                if (Time.time - lastStateTime > afterJumpWait)
                {
                    state = TRexBotStates.IDLE;
                    // After a jump the boss goes straight to an attack, never to COMBAT_IDLE.
                    if(UnityEngine.Random.Range(0, 100) > 50)
                    {
                        OnSetPositionForChangeState(TRexBotStates.SHOOTING);
                    }
                    else
                    {
                        OnSetPositionForChangeState(TRexBotStates.FIREFLAMING);
                    }                    
                    return;
                }
            break;
        }
        
    }
    
    void VulcanSoundPlay(AudioClip clip)
    {
        // At most one vulcan sound every vulcanHitDelay seconds.
        if (lastSound == 0.0f || Time.time - lastSound >= vulcanHitDelay)
        {
            // A null source from the pool skips playback and leaves lastSound unchanged, so the
            // next request tries again.
            AudioSource audioSource = F3DPool.instance.SpawnAudio(clip, tTransform.TransformPoint(leftArm), null);
            if (audioSource != null)
            {
                audioSource.pitch = UnityEngine.Random.Range(0.95f, 1.0f);
                audioSource.volume = UnityEngine.Random.Range(0.6f, 1.0f);
                audioSource.minDistance = 7.0f;
                audioSource.loop = false;
                audioSource.Play();
                lastSound = Time.time;
            }
        }
    }
    
    void VulcanShot()
    {
        Vector3 arm = leftArm;
        ParticleSystem armPfx = leftPfx;
        lastVulcanShot = Time.time;
        if (!useLeftArm)
        {
            arm = rightArm;
            armPfx = rightPfx;
        }        
        // The bullet is spawned as a child so the arm offset and rotation apply in the boss's
        // local space. It is then detached so its flight ignores later boss movement. onUnitSphere
        // adds up to one degree of jitter per axis.
        Transform tBullet = F3DPool.instance.Spawn(vulcanProjectile, Vector3.zero, Quaternion.identity, tTransform);
        tBullet.GetComponent<TriggerParent>().notifyThis = tTransform;
        tBullet.tag = "EnemyBullet";
        tBullet.localPosition = arm;
        tBullet.localRotation = Quaternion.Euler(bulletRotation + UnityEngine.Random.onUnitSphere);
        tBullet.parent = null;
        // Flies 30 units forward over 2 seconds and is returned to the pool unless a hit already
        // handled it.
        tBullet.DOMove(tBullet.position + tBullet.forward * 30.0f, 2.0f).OnComplete(() =>
        {
            if (tBullet.tag != "destroying")
            {
                F3DPool.instance.Despawn(tBullet);
            }
        });
        if (currentTween == null || (currentTween != null && !currentTween.IsPlaying()))
        {
            currentTween = tTransform.DOShakeRotation(1.0f, Vector3.up * 33.0f, 6, 90.0f);
        }
        armPfx.Emit(1);
        // Index 6 must exist in vulcanSound.
        VulcanSoundPlay(vulcanSound[6]);                
        useLeftArm = !useLeftArm;
    }
}
