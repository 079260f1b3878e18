using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns enemyTotal tanks, one every 5 seconds.
/// </summary>
public class GameManager : MonoBehaviour
{
    public GameObject spawnTank;
    public Transform[] spawnPt;
    public int enemyTotal = 10;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("spawnEnemy");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator spawnEnemy()
    {
        for (int i = 0; i < enemyTotal; i++)
        {
            // Float range up to 1.99 truncates to 0 or 1, so only the first two spawn points are
            // used; spawnPt needs at least two entries.
            int num = (int) Random.Range(0, 1.99f);
            Instantiate(spawnTank, spawnPt[num].position, spawnPt[num].rotation);
            yield return new WaitForSeconds(5);
        }
    }
}
