/*
 * Passes on-screen joystick and button events to the player's PlayerMove and Throwing components,
 * and registers controller axes and buttons under named inputs. Awake exposes this component
 * through the static instance. Start looks up PlayerMove.instance and the Throwing on the same
 * GameObject, so the handlers depend on Start having run first. Each Down handler sets a flag and
 * its Up handler clears it, while the move and camera handlers copy the direction and reset it to
 * zero when input stops.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component that controls the on screen and in game buttons for the device.
/// </summary>
public class VirtualJoysticks : MonoBehaviour {
	//Variables	
	public static VirtualJoysticks instance;
    private PlayerMove playerMove;
    private Throwing throwing;



    //Singleton pattern:so the object can be refered from everywere
    void Awake()
    {
        // Each Awake replaces this reference, so the component that wakes last is the one
        // reachable through instance.
        instance = this;
    }

    void Start()
    {
        playerMove = PlayerMove.instance;
        // Throwing must sit on the same GameObject as the player's PlayerMove.
        throwing = playerMove.gameObject.GetComponent<Throwing>();
        

        // Binds input names to controller inputs, for example "Jump" to BUTTON_A.
        Moga_Input.RegisterInputAxis("Horizontal", Moga_Input.MOGAAxis.AXIS_X);
        Moga_Input.RegisterInputAxis("Vertical", Moga_Input.MOGAAxis.AXIS_Y);
        Moga_Input.RegisterInputAxis("Mouse X", Moga_Input.MOGAAxis.AXIS_Z);
        Moga_Input.RegisterInputAxis("Mouse Y", Moga_Input.MOGAAxis.AXIS_RZ);
        Moga_Input.RegisterInputButton("Jump", Moga_Input.MOGAKeyCode.BUTTON_A);
        Moga_Input.RegisterInputButton("Grab", Moga_Input.MOGAKeyCode.BUTTON_B);
        Moga_Input.RegisterInputButton("Shoot", Moga_Input.MOGAKeyCode.BUTTON_X);
        Moga_Input.RegisterInputButton("Shield", Moga_Input.MOGAKeyCode.BUTTON_Y);
        Moga_Input.RegisterInputButton("Start", Moga_Input.MOGAKeyCode.BUTTON_MENU);
    }

    public void OnMove_PlayerJoystick(Vector2 direction)
    {
        playerMove.PlayerDirection = direction;
    }

    public void OnStopMove_PlayerJoystick()
    {
        playerMove.PlayerDirection = Vector2.zero;
    }

    public void OnJumpButtonDown()
    {
        
        playerMove.PlayerWantsToJump = true;
    }

    public void OnJumpButtonUp()
    {
        playerMove.PlayerWantsToJump = false;
    }


    public void OnShootButtonDown()
    {
        throwing.PlayerWantsToShoot = true;

    }

    public void OnShootButtonUp()
    {
        throwing.PlayerWantsToShoot = false;
    }


    public void OnShieldButtonDown()
    {
        throwing.PlayerWantToUseShield = true;

    }

    public void OnShieldButtonUp()
    {
        throwing.PlayerWantToUseShield = false;
    }

    public void OnGrabButtonDown()
    {
        throwing.PlayerWantToGrab = true;
    }

    public void OnGrabButtonUp()
    {
        throwing.PlayerWantToGrab = false;
    }




    public void OnCameraMove(Vector2 direction)
    {
        playerMove.CameraDirection = direction;
    }

    public void OnCameraStops()
    {
        playerMove.CameraDirection = Vector2.zero;
    }

    public void OnButtonPausePressed()
    {
        // No handler here sets this flag back to false.
        playerMove.PlayerWantsToPause = true;
    }


}
