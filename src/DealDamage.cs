using UnityEngine;

/// <summary>
/// Hurts a victim's Health and pushes its body away from the attacker.
/// </summary>
public class DealDamage : MonoBehaviour
{
	public void Attack(GameObject victim, int damage, float pushHeight = 0, float pushForce = 0)
	{
		// A raised shield stops both the damage and the push.
		Throwing shield = victim.GetComponent<Throwing>();
		if(shield && shield.isTheShieldOn) return;

		Health health = victim.GetComponent<Health>();
		if(health) health.GetDamage(damage);

		Rigidbody body = victim.rigidbody;
		if(body && !body.isKinematic)
		{
			Vector3 away = victim.transform.position - transform.position;
			away.y = 0;
			body.AddForce(away.normalized * pushForce + Vector3.up * pushHeight, ForceMode.VelocityChange);
		}
	}
}
