using UnityEngine;

/// <summary>
/// Follows the player's LookTarget and turns around it with the on-screen camera stick
/// (PlayerMove.CameraDirection) or the pad's right stick ("Mouse X", "Mouse Y").
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public static CameraFollow instance;
	public GUIManager guiManager;

	public Vector3 offset = new Vector3(0, 3, -10);
	public float followSpeed = 6f;
	public float turnSpeed = 90f;

	private float yaw;
	private float pitch;

	void Awake()
	{
		instance = this;
		if(!guiManager) guiManager = GetComponent<GUIManager>();
	}

	void LateUpdate()
	{
		PlayerMove player = PlayerMove.instance;
		if(!player || !player.LookTarget) return;

		Vector2 turn = player.CameraDirection;
		if(turn == Vector2.zero)
		{
			turn = new Vector2(Moga_Input.GetAxisRaw("Mouse X"), Moga_Input.GetAxisRaw("Mouse Y"));
		}
		yaw += turn.x * turnSpeed * Time.deltaTime;
		pitch = Mathf.Clamp(pitch - turn.y * turnSpeed * Time.deltaTime, -30f, 45f);

		Vector3 target = player.LookTarget.position;
		Vector3 wanted = target + Quaternion.Euler(pitch, yaw, 0) * offset;
		transform.position = Vector3.Lerp(transform.position, wanted, followSpeed * Time.deltaTime);
		// Looks along the offset, so the camera's yaw is exactly the turned yaw.
		transform.rotation = Quaternion.Euler(pitch, yaw, 0) * Quaternion.LookRotation(-offset);
	}
}
