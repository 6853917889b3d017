using UnityEngine;

/// <summary>
/// Hit points of the player, an enemy or the boss. Damage is ignored while the object's shield is on.
/// </summary>
public class Health : MonoBehaviour
{
	public int maxHealth = 10;
	public int currentHealth = 10;

	private Throwing throwing;

	void Awake()
	{
		throwing = GetComponent<Throwing>();
	}

	public void GetDamage(int amount)
	{
		if(throwing && throwing.isTheShieldOn) return;

		currentHealth -= amount;
	}
}
