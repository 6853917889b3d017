using UnityEngine;

/// <summary>
/// Moves, turns and brakes a rigidbody character. Called from FixedUpdate.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CharacterMotor : MonoBehaviour
{
	[HideInInspector]
	public float DistanceToTarget;

	/// <summary>
	/// Accelerates toward the destination until it is within stopDistance. Returns true once there.
	/// </summary>
	public bool MoveTo(Vector3 destination, float acceleration, float stopDistance, bool ignoreY)
	{
		Vector3 relativePos = destination - transform.position;
		if(ignoreY) relativePos.y = 0;

		DistanceToTarget = relativePos.magnitude;
		if(DistanceToTarget <= stopDistance) return true;

		rigidbody.AddForce(relativePos.normalized * acceleration * Time.deltaTime, ForceMode.VelocityChange);
		return false;
	}

	public void RotateToDirection(Vector3 lookDir, float turnSpeed, bool ignoreY)
	{
		Vector3 characterPos = transform.position;
		if(ignoreY)
		{
			characterPos.y = 0;
			lookDir.y = 0;
		}

		Vector3 newDir = lookDir - characterPos;
		if(newDir == Vector3.zero) return;

		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(newDir), turnSpeed * Time.deltaTime);
	}

	/// <summary>
	/// Slows the body by deceleration and keeps it at or under maxSpeed.
	/// </summary>
	public void ManageSpeed(float deceleration, float maxSpeed, bool ignoreY)
	{
		Vector3 velocity = rigidbody.velocity;
		Vector3 speed = velocity;
		if(ignoreY) speed.y = 0;

		speed -= speed * Mathf.Min(1, deceleration * Time.deltaTime);
		if(speed.magnitude > maxSpeed) speed = speed.normalized * maxSpeed;

		rigidbody.velocity = ignoreY ? new Vector3(speed.x, velocity.y, speed.z) : speed;
	}
}
