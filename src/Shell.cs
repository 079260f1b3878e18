using UnityEngine;

public class Shell : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
      
    }

    /// <summary>
    /// Delay lets the impact sound start before the shell is removed.
    /// </summary>
    private void OnCollisionEnter(Collision otherObj)
    {
        GetComponent<AudioSource>().Play();
        Destroy(this.gameObject,0.3f);
    }
}
