/*
 * Ends the level once the object named "PortalSphere" touches this trigger while the player is not
 * picking it up. Both trigger callbacks test the same condition, so a sphere released while
 * already inside still counts. Disabling this collider on the first match keeps the sequence from
 * starting twice.
 */
using UnityEngine;
using DG.Tweening;

public class SpherePortal : MonoBehaviour
{

	private Throwing playerThrowing;
	
	void Start()
	{
		playerThrowing = GameObject.Find("Player").GetComponent<Throwing>();
	}
	
	/// <summary>
	/// After 0.23 seconds the sphere turns kinematic, so gravity does not fight its 3-second move
	/// into the first child. When the move finishes, the player's level-end sequence starts.
	/// </summary>
	void AnimateSphereToPortal( Transform tSphere )
	{
		collider.enabled = false;
		tSphere.collider.enabled = false;

		tSphere.DOMove ( transform.GetChild(0).position, 3.0f, false).SetDelay(0.23f).OnStart (() => {
				tSphere.rigidbody.useGravity = false;
				tSphere.rigidbody.isKinematic = true;
		}).OnComplete ( () => {
			playerThrowing.GetComponent<PlayerMove>().OnTriggerLevelEnd();
		});
	}

	void OnTriggerEnter(Collider other)
	{
		if(collider.enabled && other.name == "PortalSphere" && !playerThrowing.isPickingPortalSphere())
		{	
			AnimateSphereToPortal( other.transform );
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		if(collider.enabled && other.name == "PortalSphere" && !playerThrowing.isPickingPortalSphere())
		{	
			AnimateSphereToPortal( other.transform );
		}
	}
	
	

}
