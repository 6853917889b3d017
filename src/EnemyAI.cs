using UnityEngine;

/// <summary>
/// An enemy the player can bounce on.
/// </summary>
public class EnemyAI : MonoBehaviour
{
	public Vector3 bounceForce = new Vector3(0, 14, 0);
	/// <summary>
	/// Added to the bounce for each enemy landing in a row before this one.
	/// </summary>
	public float bounceIncrease = 3;

	public void BouncedOn()
	{
		PlayerMove player = PlayerMove.instance;
		if(!player) return;

		player.Jump(bounceForce + Vector3.up * bounceIncrease * player.onEnemyBounce);
	}
}
