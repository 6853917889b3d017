/*
 * Keeps a survival arena stocked with enemies: each wave spawns rounds of one instance per prefab,
 * placed at a random child of the spawn-position parent with the same index. Every frame the
 * tracked Health list is swept, dead enemies drop coins and are destroyed, the counter label is
 * refreshed, and an empty list starts a new wave.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

public class Survival : MonoBehaviour {
    
    [SerializeField] private Transform[] spawnPositions;
    [SerializeField] private GameObject[] enemyPrefabs;    
    [SerializeField] private GUIStyle counterStyle;
    [SerializeField] private GameGUI gameGUI;
    
    private List<Health> enemies = new List<Health>();
    
    private void Start()
    {
        gameGUI.createLabel("enemiesCounter", string.Empty, 322f, 397f, 301f, 47f, counterStyle, 35, true);
        // Index k pairs spawn parents with prefabs. With mismatched lengths nothing spawns, and
        // Update never refills because its refill check repeats this condition.
        if (spawnPositions.Length != enemyPrefabs.Length)
        {
            Debug.LogWarning("#SpawnPoints <> #Enemies");
        }
        else
        {
            SpawnMonsters(6);
        }
    }

    private void SpawnMonsters(int nMonsters)
    {
        for (int i=0; i< nMonsters; i++) 
        {
            for (int k = 0; k < enemyPrefabs.Length; k++)
            {
                Transform tPosition = spawnPositions[k].GetChild(Random.Range(0, spawnPositions[k].childCount));
                GameObject monster = Instantiate(enemyPrefabs[k], tPosition.position, Quaternion.identity) as GameObject;
                monster.SetActive(true);
                enemies.Add(monster.GetComponent<Health>());            
            }            
        }
    }
    
    private void Update()
    {
        // Walking backwards lets RemoveAt drop entries without skipping any. A destroyed enemy
        // stays listed until a later frame, when it compares equal to null.
        for (int i = enemies.Count - 1; i > -1; i--)
        {
            if(enemies[i] == null || enemies[i].gameObject == null)
            {
                enemies.RemoveAt(i);
            }
            else if (enemies[i].currentHealth <= 0)
            {
                Vector3 enemyPos = enemies[i].transform.position;
                for (int k = 1; k < 4; k++)
                {                    
                    GUIManager.instance.coinsInLevel++;
                    // For k = 1, 2, 3 the cosine gives x offsets of -10, +10 and -10. Because 3 /
                    // k is integer division (3, 1, 1), the sine of a whole multiple of pi keeps
                    // the z offset near zero.
                    Instantiate(Resources.Load<GameObject>("Coin"), new Vector3(enemyPos.x + (float)System.Math.Cos(k * System.Math.PI) * 10f, enemyPos.y + Random.Range(-2, 2), enemyPos.z + (float)System.Math.Sin(3 / k * System.Math.PI) * 5f), Quaternion.identity);
                }
                DOTween.Kill(enemies[i].transform);
                DestroyObject(enemies[i].gameObject);
            }
        }
        gameGUI.updateLabel("enemiesCounter", enemies.Count.ToString() + " robots left");
        if (enemies.Count == 0 && spawnPositions.Length == enemyPrefabs.Length)
        {
            // Integer Random.Range excludes its upper bound, so a refill spawns 3 to 11 rounds.
            SpawnMonsters(Random.Range(3, 12));
        }        
    }
    
}
