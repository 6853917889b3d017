using UnityEngine;

/// <summary>
/// A coin the player collects by touching it.
/// </summary>
public class Coin : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if(other.tag != "Player") return;

		GUIManager.instance.addCoin();
		Destroy(gameObject);
	}
}
