/*
 * An enemy tank that patrols between goal points on a NavMesh until the tagged Player is within
 * scanRange, within 60 degrees of its facing and in clear line of sight, then turns to the player
 * and fires a shell every second. Update sets the shared state field (0 patrol, 1 attack). The
 * attackOrMove coroutine started in Start reads that field, ticking every 0.1 s while patrolling
 * and every second while attacking. The chase flag decides whether the tank halts or follows the
 * player while attacking. Each shell hit costs 10 life points, and the tank is destroyed half a
 * second after reaching zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyTank : MonoBehaviour
{
    /// <summary>
    /// Patrol destinations; EnemyTowardNextPos picks one at random each time the agent gets within
    /// 0.5 units of its current one.
    /// </summary>
    public Transform[] goal;
    NavMeshAgent agent;
    /// <summary>
    /// 0 means patrol and 1 means attack; written by Update, and reset to 0 by the coroutine when
    /// the player is gone.
    /// </summary>
    int state;
    public int lifePoint = 300;
    public Rigidbody prefabBullet; //子弹预制
    public float shootForce; //发射速度
    public Transform shootPosition; //发射的初始位置
    public float scanRange=30f;//扫描范围
    public float rotationDamping = 6f;
    
    /// <summary>
    /// Index into goal of the current patrol target, set by EnemyTowardNextPos.
    /// </summary>
    public int num;
    public int chase; //0,not chase,1,chase
    // Start is called before the first frame update
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        // Started by name, so the string must match the coroutine method name exactly.
        StartCoroutine("attackOrMove");
        // Gives the agent its first patrol destination at once instead of waiting for the
        // coroutine.
        EnemyTowardNextPos();
    }

    // Update is called once per frame
    void Update()
    {
        //坦克发现并攻击玩家
        //通过角度，距离判断玩家是否进入扫描范围，扫描范围设定为30
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null) return;
        Vector3 direction = player.transform.position - transform.position;
        float angle = Vector3.Angle(direction, transform.forward);
        
        //发射射线，在射线上优先检测敌人身上的碰撞体
        RaycastHit hit;
        if (state == 0)
        {
          
          // Squared distances avoid a square root; with scanRange 30 the player must be under 900
          // squared units away, that is, closer than 30.
          if(direction.sqrMagnitude < scanRange*scanRange
              && angle < 60 && angle >-60 ) 
          {
                // The ray must hit the player's collider first, so anything in between keeps the
                // tank patrolling.
                if (Physics.Raycast(transform.position, direction, out hit, 30) && hit.collider.gameObject == player)
                {

                    state = 1;
                    if (chase == 0)
                    {
                        // Without chase the tank halts and fires from where it stands.
                        agent.isStopped = true;
                    }
                    Debug.Log("player within range and angle");
                }
                
            }
             
              
        }
        else if (direction.sqrMagnitude >=  scanRange * scanRange)
        {
            // Leaving attack depends only on distance, so a player within range keeps being
            // targeted even when out of sight or behind the tank.
            state = 0;
            if (chase == 0)
            {
                // Resumes the path toward the last chosen goal.
                agent.isStopped = false;
            }
            Debug.Log("player without range ");

        }
        
    }

    private void OnCollisionEnter(Collision otherObj)
    {if(otherObj.collider.tag == "Shell")//如果碰到子弹
        {   
             // With 300 life points at 10 per hit, the tank survives 29 hits and the 30th destroys
             // it.
             this.lifePoint = this.lifePoint-10; //减少坦克生命值
            if (lifePoint <= 0)
            {
                Destroy(this.gameObject, 0.5f); //延时销毁坦克物体
            }
           
        }
        
    }
    //坦克移动到随机选定的目标点
    IEnumerator attackOrMove()
    {
       
        while (true)
        {
            if (state == 0)
            {
                // Checking pathPending first keeps remainingDistance from being read before a new
                // path is ready.
                if (!agent.pathPending && agent.remainingDistance < 0.5f)
                    EnemyTowardNextPos();
                yield return new WaitForSeconds(0.1f);
            }//如果坦克未进入玩家扫描范围，坦克处于随机移动状态state=0
            else //如果坦克进入玩家扫描范围，开始进入发射状态
            {
                //侦查玩家位置，转向玩家并且发射子弹
                GameObject player =  GameObject.FindWithTag("Player");
                // continue skips the wait; the loop comes straight back to the patrol branch,
                // which yields.
                if (player == null) { state = 0; agent.isStopped = false; continue; }
                Quaternion rotation = Quaternion.LookRotation(player.transform.position - transform.position);
                transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime*rotationDamping);
                transform.LookAt(player.transform.position);
                // The shell appears 2.5 units ahead of shootPosition along its forward direction.
                Rigidbody shell = Instantiate(prefabBullet, shootPosition.position + shootPosition.forward * 2.5f, shootPosition.rotation);
                shell.GetComponent<Rigidbody>().AddForce(shootPosition.forward * shootForce);
                if ( chase == 1)
                {
                    // In chase mode the destination is refreshed once per shot, so once a second.
                    agent.destination = player.transform.position;
                }

                yield return new WaitForSeconds(1);
            }
        }
    }
//随机移动到目的地
    void EnemyTowardNextPos()
    {
        // Random.Range with floats can return the upper bound, so 0.01 is subtracted; with 3 goals
        // the index is 0 to 2. An empty goal array gives index 0 and fails.
        num = (int)Random.Range(0, goal.Length-0.01f);
        agent.destination = goal[num].position;

    }
}
