/*
 * Destroys the object with one of two effects chosen by explosionType. MESH_BREAK runs a coroutine
 * that rebuilds every triangle of every submesh as its own physics object pushed outward, hides
 * the original, slows time briefly and then destroys it. PIECES spawns each prefab in spawnPieces
 * at the object's position instead. Explode is the entry point and also plays the attached sound
 * after a random delay.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class SplitMeshIntoTriangles : MonoBehaviour
{
	[HideInInspector]
	public enum ExplosionTypes
	{
		PIECES,
		MESH_BREAK,
	}

	
	public float explosionForce = 200;
	public ExplosionTypes explosionType = ExplosionTypes.MESH_BREAK;
	
	public Material explosionMaterial;
	public GameObject[] spawnPieces;

	private AudioSource sfx;

	void Start()
	{
		sfx = GetComponent<AudioSource>();
	}
	
	IEnumerator SplitMesh()
	{
		MeshFilter MF = GetComponent<MeshFilter>();
		MeshRenderer MR = GetComponent<MeshRenderer>();
		MR.material = explosionMaterial;
		Mesh M = MF.mesh;
		Vector3[] verts = M.vertices;
		Vector3[] normals = M.normals;
		Vector2[] uvs = M.uv;
		
		for(int submesh = 0; submesh < M.subMeshCount; submesh++)
		{
			// Each run of three indices is one triangle. Piece names restart at "Triangle 0" for
			// every submesh.
			int[] indices = M.GetTriangles(submesh);

			for(int i = 0; i < indices.Length; i+=3)
			{
				Vector3[] newVerts = new Vector3[3];
				Vector3[] newNormals = new Vector3[3];
				Vector2[] newUvs = new Vector2[3];
				for(int n = 0; n < 3; n++)
				{
					// Only the triangle's three vertices are copied, so each piece's mesh is
					// indexed 0 to 2.
					int index = indices[i + n];
					newVerts[n] = verts[index];
					newUvs[n] = uvs[index];
					newNormals[n] = normals[index];
				}
				
				Mesh mesh = new Mesh();
				mesh.vertices = newVerts;
				mesh.normals = newNormals;
				mesh.uv = newUvs;
				
				// Listing both windings makes the single triangle visible from either side.
				mesh.triangles = new int[] { 0, 1, 2, 2, 1, 0 };


				//GO
				GameObject GO = new GameObject("Triangle " + (i/3));

				GO.transform.position = transform.position;
				GO.transform.rotation = transform.rotation;
				MeshRenderer mr = GO.AddComponent<MeshRenderer>();
				mr.material = explosionMaterial;
				mr.castShadows = mr.receiveShadows = false;
				GO.AddComponent<MeshFilter>().mesh = mesh;

				// A collider fitted to a flat triangle has zero thickness along one axis, so each
				// side is raised to at least 0.1.
				BoxCollider bc = GO.AddComponent<BoxCollider>();
				bc.size = new Vector3(Math.Max(0.1f, bc.size.x), Math.Max(0.1f, bc.size.y), Math.Max(0.1f, bc.size.z));//might want to clamp these to avoid super tiny pieces
				
				//if you are doing shrinking before the fall make the size && mass of each piece smaller
				GO.AddComponent<Rigidbody>().AddExplosionForce(explosionForce, (transform.position - new Vector3(0, .2f, 0)), 30);
				
				// The heavy mass is set after the explosion force was applied, when the rigidbody
				// still had its default mass.
				GO.rigidbody.mass = 100;
				GO.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

				//Physics Optimizations
				GO.layer = LayerMask.NameToLayer("Wall");
				
				// Each piece is removed 4 to 5 seconds after it is created.
				Destroy(GO, 4 + UnityEngine.Random.Range(0.0f, 1.0f)); //Remove after x + random secs
			}
		}
		
		MR.enabled = false;

		// slo-mo ==
		Time.timeScale = 0.2f;

		// WaitForSeconds uses scaled time, so 0.8 seconds at a time scale of 0.2 lasts about 4
		// real seconds.
		yield return new WaitForSeconds(0.8f);

		Time.timeScale = 1.0f;

		Destroy(gameObject);

	}

	public void Explode()
	{
		//Waits before playing the sound, so it doesn't seem cut off quickly
		if (sfx!= null)
		{
			// The sound starts after a random delay of 0 to 1.5 seconds.
			sfx.PlayDelayed (UnityEngine.Random.Range (0F,1.5F));
		}

		switch (explosionType)
		{
		case ExplosionTypes.MESH_BREAK:
			StartCoroutine (SplitMesh());
			break;
		case ExplosionTypes.PIECES:
			if (spawnPieces.Length>0)
			{
				foreach(GameObject G in spawnPieces)
				{
					Instantiate(G, transform.position, Quaternion.Euler(new Vector3(0,0,0)));
				}
			}
			if (sfx != null && sfx.clip != null)
			{
				// Hidden and out of the way, but kept until the delayed sound has played.
				renderer.enabled = false;
				collider.enabled = false;
				// The delayed destroy covers the longest sound delay plus the clip length; a
				// 2-second clip keeps the object for 3.5 seconds. Without a clip, the object is
				// destroyed at once.
				Destroy(gameObject, 1.5f + sfx.clip.length);
				break;
			}
			DestroyImmediate(gameObject);
			break;
		}
	}
}
