/*
 * Each frame, Update reads the on-screen flags, the keyboard and the pad, and raises the shield.
 * It then fires missiles at a limited rate, toggles carrying the PortalSphere and moves the
 * missiles in flight. The shield takes priority: while it is on, shooting is off, and Health and
 * DealDamage both read isTheShieldOn to ignore hits. Missiles come from a pool: Spawn reuses
 * inactive copies from a free list kept per prefab. DeSpawn returns a copy to that list only when
 * Spawn instantiated it, which it finds through prefabOf.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's shoot, shield and grab actions, from the on-screen buttons or the "Shoot", "Shield"
/// and "Grab" buttons of the keyboard and the pad. Also reuses spawned effects.
/// </summary>
public class Throwing : MonoBehaviour
{
	public GameObject missilePrefab;
	public float shootDelay = 0.25f;
	public float missileSpeed = 20f;
	public float missileLife = 1.5f;
	public int missileDamage = 1;
	public float grabReach = 2.5f;
	public Vector3 carryPosition = new Vector3(0, 1.6f, 0);
	public Vector3 throwForce = new Vector3(0, 4, 8);

	[HideInInspector]
	public bool PlayerWantsToShoot;
	[HideInInspector]
	public bool PlayerWantToUseShield;
	[HideInInspector]
	public bool PlayerWantToGrab;
	[HideInInspector]
	public bool isTheShieldOn;

	private bool shooting;
	/// <summary>
	/// Starts far in the past so the first shot is never held back by shootDelay.
	/// </summary>
	private float lastShot = -100f;
	private bool grabWasWanted;
	private Transform carried;
	private List<Missile> missiles = new List<Missile>();
	/// <summary>
	/// Free copies per prefab; prefabOf maps each copy that Spawn instantiated back to its prefab,
	/// so DeSpawn can find the right list.
	/// </summary>
	private Dictionary<GameObject, List<GameObject>> pool = new Dictionary<GameObject, List<GameObject>>();
	private Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();
	private DealDamage dealDamage;

	/// <summary>
	/// One missile in flight.
	/// </summary>
	public class Missile
	{
		public GameObject gameObject;
		public Vector3 direction;
		public float timeLeft;
	}

	void Awake()
	{
		dealDamage = GetComponent<DealDamage>();
	}

	void Update()
	{
		// The shield is read first and blocks shooting in the same frame.
		isTheShieldOn = PlayerWantToUseShield || Input.GetButton("Shield") || Moga_Input.GetButton("Shield");
		shooting = !isTheShieldOn && (PlayerWantsToShoot || Input.GetButton("Shoot") || Moga_Input.GetButton("Shoot"));

		// With shootDelay 0.25, a held button fires at most one missile every quarter second,
		// however many frames pass.
		if(shooting && Time.time - lastShot >= shootDelay)
		{
			lastShot = Time.time;
			Shoot();
		}

		// The on-screen button stays set while held, so only its press counts as a grab.
		bool grab = (PlayerWantToGrab && !grabWasWanted) || Input.GetButtonDown("Grab") || Moga_Input.GetButtonDown("Grab");
		// Remembered so the next frame can tell a new press from a held button.
		grabWasWanted = PlayerWantToGrab;
		if(grab)
		{
			// One grab action picks up when empty-handed and throws when carrying.
			if(carried) Throw();
			else PickUp();
		}

		MoveMissiles();
	}

	public bool IsShooting()
	{
		return shooting;
	}

	public bool isPickingPortalSphere()
	{
		return carried != null;
	}

	private void Shoot()
	{
		Missile missile = new Missile();
		missile.gameObject = Spawn(missilePrefab, transform.position + Vector3.up * 0.2f + transform.forward * 0.6f);
		// With no prefab Spawn gives null, and the Missile object is dropped without being listed.
		if(!missile.gameObject) return;
		missile.direction = transform.forward;
		missile.timeLeft = missileLife;
		missile.gameObject.transform.rotation = transform.rotation;
		missiles.Add(missile);
	}

	/// <summary>
	/// Flies each missile forward; the first enemy in its way takes the damage and the missile goes.
	/// </summary>
	private void MoveMissiles()
	{
		// Walking backwards lets RemoveAt drop a missile without skipping the one after it.
		for(int i = missiles.Count - 1; i > -1; i--)
		{
			Missile missile = missiles[i];
			Transform t = missile.gameObject.transform;
			float step = missileSpeed * Time.deltaTime;
			missile.timeLeft -= Time.deltaTime;

			RaycastHit hit;
			bool gone = missile.timeLeft <= 0;
			// The ray covers only this frame's step, the distance the missile then moves: at
			// missileSpeed 20 and a 0.02 s frame it checks 0.4 units ahead.
			if(!gone && Physics.Raycast(t.position, missile.direction, out hit, step))
			{
				if(hit.transform.tag == "Enemy")
				{
					dealDamage.Attack(hit.transform.gameObject, missileDamage);
					gone = true;
				}
				else
				{
					// Trigger colliders that are not enemies let the missile pass; any solid
					// collider stops it.
					gone = !hit.collider.isTrigger;
				}
			}
			if(gone)
			{
				DeSpawn(missile.gameObject);
				missiles.RemoveAt(i);
			}
			else
			{
				t.position += missile.direction * step;
			}
		}
	}

	private void PickUp()
	{
		GameObject sphere = GameObject.Find("PortalSphere");
		if(!sphere || Vector3.Distance(sphere.transform.position, transform.position) > grabReach) return;

		carried = sphere.transform;
		// Kinematic and without gravity while parented, so physics does not pull it out of the
		// carry position.
		carried.rigidbody.isKinematic = true;
		carried.rigidbody.useGravity = false;
		carried.parent = transform;
		carried.localPosition = carryPosition;
	}

	private void Throw()
	{
		carried.parent = null;
		carried.rigidbody.isKinematic = false;
		carried.rigidbody.useGravity = true;
		// throwForce is in the player's frame: facing world +z, the sphere leaves with 4 up and 8
		// forward.
		carried.rigidbody.velocity = transform.rotation * throwForce;
		carried = null;
	}

	/// <summary>
	/// Shows a copy of the prefab at the position, reusing one that was despawned.
	/// </summary>
	public GameObject Spawn(GameObject prefab, Vector3 position)
	{
		if(!prefab) return null;

		List<GameObject> free;
		if(!pool.TryGetValue(prefab, out free))
		{
			free = new List<GameObject>();
			pool[prefab] = free;
		}
		// Pooled copies destroyed elsewhere are pruned before a copy is reused.
		free.RemoveAll(go => !go);

		GameObject spawned;
		if(free.Count > 0)
		{
			spawned = free[0];
			free.RemoveAt(0);
			// A reused copy keeps its old rotation; Shoot sets the rotation itself.
			spawned.transform.position = position;
			spawned.SetActive(true);
		}
		else
		{
			spawned = Instantiate(prefab, position, Quaternion.identity) as GameObject;
			// Only copies instantiated here are recorded, so only they can go back to a pool.
			prefabOf[spawned] = prefab;
		}
		return spawned;
	}

	public void DeSpawn(GameObject spawned)
	{
		// Skipping inactive copies keeps one copy from entering the free list twice.
		if(!spawned || !spawned.activeSelf) return;

		spawned.SetActive(false);
		GameObject prefab;
		// Objects that Spawn did not instantiate are only deactivated.
		if(prefabOf.TryGetValue(spawned, out prefab)) pool[prefab].Add(spawned);
	}
}
