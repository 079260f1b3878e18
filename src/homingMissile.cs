/*
 * A missile that is kicked upward by an impulse when it starts. After secondsBeforeHoming seconds
 * it flies at a fixed speed toward targetCube, turning at most turn degrees per physics step.
 * Hitting a collider tagged "tanks" destroys that object, and the missile itself 0.3 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class homingMissile : MonoBehaviour
{
    private float force = 20.0f;
    public Transform targetCube;
    [SerializeField]
    private float secondsBeforeHoming = 2;
    public Rigidbody rocket;

    [SerializeField]
    private float launchForce = 20;
    [SerializeField]
    private float rotationForce;
    public Rigidbody player;
    /// <summary>
    /// Set only by waitBeforeHoming; until then FixedUpdate leaves the rocket to physics.
    /// </summary>
    private bool shouldFollow;
    
    public float turn;
    public int num;
    // Start is called before the first frame update
    void Start()
    {
       StartCoroutine("waitBeforeHoming");
    }

    // Update is called once per frame
    void FixedUpdate()
    {
       
        // If the target has been destroyed, steering stops and the rocket keeps its last velocity.
        if (shouldFollow && targetCube != null)
        {
            // Overwritten every step, so speed stays at force along the nose whatever the impulse
            // or gravity did.
            rocket.velocity = transform.forward * force;
            var targetRotation = Quaternion.LookRotation(targetCube.position - transform.position);
            // RotateTowards caps the turn; turn 5 at the default 50 physics steps per second
            // allows 250 degrees per second.
            rocket.MoveRotation(Quaternion.RotateTowards(transform.rotation, targetRotation, turn));
        }
    }

    private void OnCollisionEnter(Collision otherObj)
    {
        if (otherObj.collider.tag == "tanks")
        {
            // Destroys the GameObject that owns the hit collider, which is not necessarily the
            // tank's root.
            Destroy(otherObj.collider.gameObject);
            Destroy(this.gameObject, 0.3f);
            Debug.Log("Success");
        }
        
    }

    IEnumerator waitBeforeHoming()
    {
        // The impulse is along world up, whatever the missile's orientation.
        rocket.AddForce(Vector3.up * launchForce, ForceMode.Impulse);
        yield return new WaitForSeconds(secondsBeforeHoming);
          shouldFollow = true;
    }
    
}
