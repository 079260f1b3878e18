/*
 * Drives the player tank from the Vertical and Horizontal input axes, and counts down its life on
 * shell hits, destroying it after 30.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    public float forwardRate = 3.0f; //前进速度
    public float turnRate = 2.0f; //旋转速度
    public void Start()
    {
      
    }
    
    // Update is called once per frame
    void Update()
    {
        float move = Input.GetAxis("Vertical") * forwardRate;
        float turn = Input.GetAxis("Horizontal") * turnRate;
        transform.Rotate(0,turn,0); //左右键控制旋转
        // Scaled by deltaTime, so with forwardRate 3 full input moves 3 units per second along the
        // facing direction.
        transform.position +=  move * Time.deltaTime * transform.forward; //上下键控制前进后退
       
    }
    public int lifePoint = 300;
    private void OnCollisionEnter(Collision otherObj)
    {if(otherObj.collider.tag == "Shell")//如果碰到子弹
        {
            lifePoint = lifePoint-10; //减少坦克生命值
            if (lifePoint <= 0)
            {
                //Destory物体
                Destroy(this.gameObject, 0.5f); //延时销毁坦克物体
                Debug.Log("you lose");
            }
           
        }
        
    }
}
