using UnityEngine;

/// <summary>
/// Reports what enters this trigger to the parent (OnTriggerChild) and to notifyThis
/// (OnTriggerEnterFor), for objects that are not its parent, such as the boss's detached bullets.
/// </summary>
public class TriggerParent : MonoBehaviour
{
	public float valueForParent;
	public Transform notifyThis;
	[HideInInspector]
	public GameObject hitObject;

	void OnTriggerEnter(Collider other)
	{
		// Trigger messages reach disabled scripts too, so a disabled one ignores them here.
		if(!enabled) return;

		hitObject = other.gameObject;
		if(transform.parent) transform.parent.SendMessage("OnTriggerChild", this);
		if(notifyThis) notifyThis.SendMessage("OnTriggerEnterFor", this);
	}
}
