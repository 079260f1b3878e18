/*
 * Player weapons. Fire1 launches a shell pushed by shootForce along shootPosition's forward
 * direction. The right mouse button fires one homing missile for each collider tagged "tanks"
 * within scanRange of the player and gives each missile its target.
 */
using UnityEngine;

public class Shoot : MonoBehaviour
{
    public Rigidbody prefabBullet; //子弹预制
    public float shootForce; //发射速度
    public Transform shootPosition; //发射的初始位置

    public Rigidbody rocket;
    public float scanRange = 50.0f;
    public Rigidbody player;
    public int numMax;
    public homingMissile controlTarget;

    void Start()
    {
         
    }

    // Update is called once per frame
    void Update()
    {
        //按下Fire1键发射子弹
        if (Input.GetButtonDown("Fire1")) 
        {
            // Spawns 2 units above this object rather than at shootPosition, but takes
            // shootPosition's rotation.
            Rigidbody shell = Instantiate(prefabBullet,  transform.position + Vector3.up*2, shootPosition.rotation); //创建物体
            shell.GetComponent<Rigidbody>().AddForce(shootPosition.forward * shootForce);
           
        }
        if (Input.GetMouseButtonDown(1))
        {
            fireMissiles();
        }
    }

    void fireMissiles()
    {
        // Returns colliders, not tanks, so a tank with several tagged colliders draws several
        // missiles.
        Collider[] allTanks = Physics.OverlapSphere(player.transform.position, scanRange);
        if (allTanks.Length != 0)
        {
            for (int i = 0; i < allTanks.Length; i++)
            {
                if (allTanks[i].tag == "tanks")
                {
                   // Each missile starts 0.5 units higher per collider index i, so missiles fired
                   // together are stacked; i counts every collider found, tagged or not.
                   Rigidbody faMissile = Instantiate(rocket, transform.position + Vector3.up*i*0.5f,
                       shootPosition.rotation);
                   faMissile.GetComponent<homingMissile>().targetCube = allTanks[i].gameObject.transform; 
                }

            }
        }
    }
}
