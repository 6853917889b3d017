/*
 * Moves a physics-driven player character from touch, gamepad or keyboard input, relative to the
 * camera. Update handles jumps and turns input into a world-space target point. FixedUpdate
 * refreshes the ground state, passes that target to CharacterMotor for moving, turning and speed
 * capping, and updates the animator. IsGrounded raycasts down from each floor-check child and
 * handles steep slopes, enemy stomps, moving platforms and landing effects. Deactivate makes the
 * body kinematic and disables control, which the level-exit path walk relies on before IveLevel is
 * asked to load the next level.
 */
using UnityEngine;
using DG.Tweening;


[RequireComponent(typeof(CharacterMotor))]
[RequireComponent(typeof(DealDamage))]
[RequireComponent(typeof(AudioSource))]
public class PlayerMove : MonoBehaviour 
{

	/// <summary>
	/// Awake sets this to the most recently woken PlayerMove. It is non-serialized, so it is never
	/// saved with the object.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public static PlayerMove instance;

	/// <summary>
	/// When true, only horizontal input is used, along world x, and both the camera and vertical
	/// input are ignored.
	/// </summary>
	public bool sidescroller = false;
	
	/// <summary>
	/// Update chooses the ground or air value from grounded every frame. Accel goes to MoveTo and
	/// decel goes to ManageSpeed.
	/// </summary>
	public float accel = 70.0f; 					
	public float airAccel = 18.0f;
	public float decel = 7.6f; 		
	public float airDecel = 1.1f; 	
	[Range(0.0f,5.0f)]
	public float rotateSpeed = 0.7f;
	[Range(0.0f,5.0f)]
	public float airRotateSpeed = 0.4f;
	/// <summary>
	/// In FixedUpdate, the horizontal speed of a moving platform under the player is added on top
	/// of this cap.
	/// </summary>
	public float maxSpeed  = 9.0f;
	public float slopeLimit = 40.0f; 				// The character can not walk up slopes that are steeper than this
	public float slideAmount = 35.0f; 				// How fast the character slides down steep slopes

	public float movingPlatformFriction = 7.7f;
	

	public bool canDoubleJump = true;
	/// <summary>
	/// jumpForce is used for the first jump in a chain and for the mid-air double jump.
	/// </summary>
	public Vector3 jumpForce = new Vector3(0, 13, 0);     		
	public Vector3 secondJumpForce = new Vector3(0, 13, 0); 	
	public Vector3 thirdJumpForce = new Vector3(0, 13, 0); 	
	/// <summary>
	/// jumpDelay is how soon after landing a new jump counts as the next one in a chain.
	/// jumpLeniancy is how long before landing an air press still triggers a jump on touchdown.
	/// </summary>
	public float jumpDelay = 0.1f; 				
	public float jumpLeniancy = 0.17f;
	
	public Transform mainCam;
	public Transform floorChecks;
	[HideInInspector]
	public Transform LookTarget;

	public Animator animator;	
	public AudioClip jumpSound;
	public AudioClip landSound;	
	public GameObject groundedFX;
	
	/// <summary>
	/// Incremented on each ground check that lands on a falling-onto enemy, and reset to 0 by any
	/// other ground hit.
	/// </summary>
	[HideInInspector]
	public int onEnemyBounce;

    public GameObject EasyTouchControlsCanvas;
	
	public bool canControl;

    /// <summary>
    /// A nonzero touch direction overrides the Moga_Input and Unity input axes in Update.
    /// </summary>
    private Vector2 playerDirection = Vector2.zero;
    public Vector2 CameraDirection = Vector2.zero;
    public Vector2 PlayerDirection
    {
        get { return playerDirection; }
        set { playerDirection = value; }
    }

    private bool playerWantToJump = false;
    public bool PlayerWantsToJump
    {
        get { return playerWantToJump; }
        set { playerWantToJump = value; }
    }

    private bool playerWantToPause = false;
    public bool PlayerWantsToPause
    {
        get { return playerWantToPause; }
        set { playerWantToPause = value; }
    }

    /// <summary>
    /// The canvas is looked up by name only while it is unassigned; if it is not found, nothing
    /// changes.
    /// </summary>
    public void SetActiveJoystickControls( bool active )
    {
        if (EasyTouchControlsCanvas == null)
            EasyTouchControlsCanvas = GameObject.Find("EasyTouchControlsCanvas");

        if (EasyTouchControlsCanvas != null)
            EasyTouchControlsCanvas.SetActive(active);
    }

	/// <summary>
	/// Setting grounded to false lets the next ground check treat contact as a fresh landing.
	/// </summary>
	public void Activate()
	{
		rigidbody.useGravity = true;
		rigidbody.isKinematic = false;
		canControl = true;

		grounded = false;
		doubleJump = false;

		animator.SetBool("Grounded", false);
		animator.SetFloat("DistanceToTarget", 0);
		
		SetActiveJoystickControls( true );
	}
	
	/// <summary>
	/// A kinematic body without gravity lets tweens move the player without physics interfering.
	/// Forcing grounded to true holds the animator in its idle, grounded state.
	/// </summary>
	public void Deactivate()
	{
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		canControl = false;

		animator.SetFloat("DistanceToTarget", 0.2f);
		grounded = true;
		doubleJump = false;
		
		animator.SetBool("Grounded", true);
		animator.CrossFade("Idle", 0.1f);
		
		SetActiveJoystickControls( false );
	}

	void Awake()
	{
		instance = this;

		enemyLayer = LayerMask.NameToLayer("Enemy");

		// Ground checks need at least one child under floorChecks, so a single one is created at
		// the player's origin.
		if( !floorChecks )
		{
			floorChecks = new GameObject().transform;
			floorChecks.name = "FloorChecks";
			floorChecks.parent = transform;
			floorChecks.position = transform.position;

			GameObject go = new GameObject();
			go.name = "Check1";
			go.transform.parent = floorChecks;
			go.transform.position = transform.position;
			
			Debug.LogWarning("No 'floorChecks' assigned to PlayerMove script, so a single floorcheck has been created", floorChecks);
		}

		if( tag != "Player" )
		{
			tag = "Player";
			Debug.LogWarning("PlayerMove script assigned to object without the tag 'Player', tag has been assigned automatically", transform);
		}

		mainCam = GameObject.FindGameObjectWithTag("MainCamera").transform;
		dealDamage = GetComponent<DealDamage>();
		characterMotor = GetComponent<CharacterMotor>();

		// The children are cached once, so floor checks added later are never raycast.
		floorCheckers = new Transform[floorChecks.childCount];
		for(int i = 0; i < floorCheckers.Length; i++) 
		{
			floorCheckers[i] = floorChecks.GetChild(i);
		}

		throwing = GetComponent<Throwing>();

		// Get the Player's camera target (which the camera is constantly focused on)
		LookTarget = transform.FindChild("LookTarget");
	}


	private bool grounded;
	private Transform[] floorCheckers;
	
	private Quaternion screenMovementSpace;  
	private float airPressTime = 0.0f;
	private float groundedCount;
	private float curAccel;
	private float curDecel;
	private float curRotateSpeed;
	private float slope ;
	
	private Vector3 direction;
	private Vector3 moveDirection;
	private Vector3 screenMovementForward;
	private Vector3 screenMovementRight;

	private Vector3 movingObjSpeed;
	
	private CharacterMotor characterMotor;
	private EnemyAI enemyAI;
	private DealDamage dealDamage;
	
	private bool doubleJump;
	
	private Throwing throwing;

	private int onJump = 0;
	private int enemyLayer;

	void Update () 
	{

		// Make sure players can't move
		if( !canControl ) return;
		
		// Set which jump you are on
		JumpCalculations();
		
		// Calculate Acceleration
		curAccel = grounded ? accel : airAccel;					// Slow you down quicker when in the air
		curDecel = grounded ? decel : airDecel;					// & speed you up slower
		curRotateSpeed = grounded ? rotateSpeed : airRotateSpeed;
		
		// Calculate where the camera is looking
		screenMovementSpace = Quaternion.Euler (0, mainCam.eulerAngles.y, 0);
		screenMovementForward = screenMovementSpace * Vector3.forward;
		screenMovementRight = screenMovementSpace * Vector3.right;


	// With the shield up, direction is zero, so the target is the current position and FixedUpdate
	// also skips turning.
	if (throwing.isTheShieldOn) 
		{
			direction = Vector3.zero;
		} 
		else 
		{
		
		// Precedence is touch direction if nonzero, else the Moga_Input axis if nonzero, else the
		// Unity axis. For example, a zero touch direction, a zero Moga axis and a keyboard value
		// of 1 give horiz = 1.
		float horiz = playerDirection == Vector2.zero ? (Moga_Input.GetAxisRaw("Horizontal") != 0 ? Moga_Input.GetAxisRaw("Horizontal") : Input.GetAxisRaw("Horizontal")) : playerDirection.x;
		float vert = playerDirection == Vector2.zero ? (Moga_Input.GetAxisRaw("Vertical") != 0 ? Moga_Input.GetAxisRaw("Vertical") : Input.GetAxisRaw("Vertical")) : playerDirection.y;
		// Calculate where the character wants to move based on camera
		if(!sidescroller)
		{
				// Only the camera's yaw is used, so pushing forward moves along the camera's
				// facing across the ground plane.
				direction = screenMovementForward * vert + screenMovementRight * horiz;
		}
		else
		{
			direction = Vector3.right * horiz;
		}

		}
		
		// Set players destination
		moveDirection = transform.position + direction;
		
		// The ground speed, along x and z, feeds Speed.
		animator.SetFloat("Speed", new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z).magnitude);
	}

	/// <summary>
	/// Grounded is refreshed here at physics rate and read by the next Update's jump logic.
	/// Touching ground re-arms the double jump.
	/// </summary>
	private void FixedUpdate() 
	{
        // Make sure players can move
		if( !canControl ) return;
		
		grounded = IsGrounded();
		if(grounded) doubleJump = false;

		// Move towards direction
		characterMotor.MoveTo(moveDirection, curAccel, .7f, true);

		// Rotate towards direction (only if you are actually moving & can turn)
		if(rotateSpeed != 0 && direction.magnitude != 0 && !throwing.IsShooting())
		{
			// The turn rate is the current rotate speed scaled by 5, aimed at the same target
			// point as the move.
			characterMotor.RotateToDirection(moveDirection, curRotateSpeed * 5, true);
		}

		// manage speed
		characterMotor.ManageSpeed(curDecel, maxSpeed + movingObjSpeed.magnitude, true);

		// Animate!
		if(animator)
		{
			animator.SetFloat("DistanceToTarget", characterMotor.DistanceToTarget);	
			animator.SetBool("Grounded", grounded);
			animator.SetFloat("YVelocity",rigidbody.velocity.y);
		}
	}
	
	/// <summary>
	/// With no input on a walkable slope, leftover speed under 2 is zeroed so the player comes to
	/// rest. slope holds the value from the last ground hit, and kinematic bodies are left alone.
	/// </summary>
	void OnCollisionStay(Collision other)
	{
		if(!grounded) return;

		if(direction.magnitude == 0 && slope < slopeLimit)
		{
			if(rigidbody.velocity.magnitude < 2 && !rigidbody.isKinematic) rigidbody.velocity = Vector3.zero;
		}
	}


    /// <summary>
    /// The first floor checker whose ray hits a non-trigger collider within half the collider's
    /// height plus 0.05 decides the result; later checkers are skipped. The hit also sets slope,
    /// platform speed and bounce state.
    /// </summary>
    bool IsGrounded()
	{
		// Calculate where the ground is
		float dist =  collider.bounds.extents.y;
		RaycastHit hit;

		foreach(Transform floorChecker in floorCheckers)
		{
	        if (Physics.Raycast( floorChecker.position, Vector3.down, out hit, dist+0.05f)) 
			{
				if(hit.transform && hit.transform.collider && !hit.transform.collider.isTrigger)
				{
					// Check the slope of hit
					slope = Vector3.Angle(hit.normal, Vector3.up);
			
					// Slide move down slopes
					if(slope > slopeLimit && hit.transform.tag != "Pushable")
					{
						// On ground steeper than slopeLimit, a constant downward force of
						// slideAmount slides the player off, except on objects tagged Pushable.
						Vector3 slide = new Vector3(0, -slideAmount, 0); 
						rigidbody.AddForce(slide, ForceMode.Force);	
					}
					
					// A stomp counts only while falling (negative y velocity). The enemy is told
					// it was bounced on, takes 1 damage, and the bounce counter rises.
					if(hit.transform != null && hit.transform.gameObject.layer == enemyLayer && rigidbody.velocity.y < 0)
					{
						enemyAI = hit.transform.GetComponent<EnemyAI>();
					
						if(enemyAI) enemyAI.BouncedOn();
	
						onEnemyBounce++;
	
						dealDamage.Attack(hit.transform.gameObject, 1);
					} else
					{
						onEnemyBounce = 0;
					}
					
					if( hit.transform.tag == "MovingPlatform" )
					{
						// The platform's horizontal velocity raises the speed cap and is added as
						// a velocity change. For example, 2 × 7.7 × 0.02 gives about 0.31 per
						// physics step.
						movingObjSpeed = hit.transform.rigidbody.velocity;
						movingObjSpeed.y = 0;
						rigidbody.AddForce( movingObjSpeed * movingPlatformFriction* Time.fixedDeltaTime, ForceMode.VelocityChange);
					}
					else
					{
						movingObjSpeed = Vector3.zero;
					}
					
					// Landed
					if(!grounded)
					{
						// grounded still holds the previous step's value here, so the dust effect
						// spawns only on the first step of contact, just below the player. It is
						// removed three seconds later.
						GameObject fx = throwing.Spawn( groundedFX, transform.position-Vector3.up*0.35f);
						
						DOVirtual.DelayedCall(3.0f, () => {
							throwing.DeSpawn( fx );
						});
					}
					
					return true;
				}
			}
		}

		// When no checker hits, the player is airborne and the platform speed stops adding to the
		// cap.
		movingObjSpeed = Vector3.zero;
		return false;
	}

	/// <summary>
	/// groundedCount adds seconds while grounded and is 0 in the air. It drives both the landing
	/// sound and jump chaining.
	/// </summary>
	void JumpCalculations()
	{
		// Work out how long player has been in the air for
		groundedCount = grounded ? (groundedCount += Time.deltaTime) : 0;

		// Play landing sound if player has recently landed
		if(groundedCount < 0.25 && groundedCount != 0) 
		{
			// Within the first 0.25 seconds on the ground, the landing sound plays only if nothing
			// else is playing. Its volume is |y velocity| / 40, so -8 gives 0.2.
			if(!audio.isPlaying && landSound)
			{
				if(rigidbody.velocity.y < 1)
				{
					audio.volume = Mathf.Abs(rigidbody.velocity.y) / 40;
					audio.clip = landSound;
					audio.Play();
				}
			}
		}

		// An air press stamps the time, so the grounded branch can still honour it within
		// jumpLeniancy after touchdown.
		if(playerWantToJump || Input.GetButtonDown("Jump") || Moga_Input.GetButtonDown("Jump"))  if(!grounded) airPressTime = Time.time;
		
		// Perform Regular jumps
		if(grounded && slope < slopeLimit)
		{
			if( playerWantToJump || Input.GetButtonDown("Jump") || Moga_Input.GetButtonDown("Jump") || (airPressTime + jumpLeniancy > Time.time)) 
			{	
				// Which jump are we on (1,2,3...)
				onJump = (groundedCount < jumpDelay) ? (Mathf.Min(2, (onJump+1))) : 0;

				if(onJump == 0) Jump( jumpForce );
				if(onJump == 1) Jump (secondJumpForce);
				if(onJump == 2) Jump (thirdJumpForce);
			}
		} 
		else
		{
			// Double jump in the air
			if( !grounded && canDoubleJump && !doubleJump) 
			{
				// One mid-air jump is allowed per time in the air. A grounded player on a slope
				// steeper than slopeLimit lands in neither branch and cannot jump.
				if(playerWantToJump || Input.GetButtonDown("Jump") || Moga_Input.GetButtonDown("Jump"))
				{
					doubleJump = true;
					Jump(jumpForce);
				}
			}
		}
		
	}

	/// <summary>
	/// Vertical speed is cleared first, so each jump reaches the same height however fast the
	/// player was falling. The force is applied in the player's local space, and any pending air
	/// press and touch request are consumed.
	/// </summary>
	public void Jump(Vector3 jumpVelocity)
	{
		// Play jump sound
		if(jumpSound)
		{
			audio.volume = 1.0f;
			audio.clip = jumpSound;
			audio.Play();
		}
		
		// Clear any previous jump forces
		rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z);
		
		// Jump
		rigidbody.AddRelativeForce( jumpVelocity, ForceMode.Impulse );
		
		airPressTime = 0;
		playerWantToJump = false;
    }

	/// <summary>
	/// The exit path is the current position followed by the children of "LevelOutPath" in order,
	/// at 1.2 seconds per point. For example, 3 children give 4 points and a 4.8-second walk.
	/// Without that object, the next level loads at once.
	/// </summary>
	public void OnTriggerLevelEnd()
	{
		Deactivate();
			
		GameObject outPath = GameObject.Find("LevelOutPath");
		GameObject doorOut = GameObject.Find("doorout");

		if (outPath)
		{	
			Vector3[] path = new Vector3[outPath.transform.childCount+1];

			path[0] = transform.position;
			for(int i=1; i<path.Length; i++)
			{
				path[i] = outPath.transform.GetChild(i-1).position;
			}

			// Animate Player
			transform.DOPath ( path, (path.Length*1.2f), PathType.CatmullRom, PathMode.Full3D, 10, null).SetLookAt ( 0.6f )
				.OnStart ( () => {
					animator.CrossFade("Walk", 0.1f);
				})
				.OnComplete ( () => {
					GoToNextLevel();
				});

			if(doorOut)
			{
				// After a one-second delay, the door drops 6 units along local z over 3 seconds
				// with a bouncing ease, playing its sound as it starts.
				doorOut.transform.DOLocalMoveZ ( -6, 3, false).SetDelay (1.0f).OnStart( () => { 
					doorOut.GetComponent<AudioSource>().Play();
				}).SetEase (Ease.InBounce);
			}

		} else
		{
			GoToNextLevel();
		}
		
	}

	/// <summary>
	/// KillAll(false) stops every tween without completing it, so none of their completion
	/// callbacks run before the level change.
	/// </summary>
	void GoToNextLevel()
	{
		DG.Tweening.DOTween.KillAll(false);
		Deactivate();
        IveLevel.instance.OnGoToNextLevel();
	}
}
