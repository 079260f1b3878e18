// A plain stand-in for the Unity engine's navigation agent: the ground is flat and open, a path is there at once.
namespace UnityEngine.AI;

public class NavMeshAgent : Component
{
    Vector3? path;
    public Vector3 destination { get => path ?? transform.position; set => path = value; }
    public bool isStopped;
    public float speed = 3.5f;
    public bool pathPending => false;
    public float remainingDistance => Vector3.Distance(transform.position, destination);

    // Each frame, unless stopped: straight toward destination at speed, facing the way it goes.
    internal void Move()
    {
        var way = destination - transform.position;
        if (isStopped || way == Vector3.Zero) return;
        transform.position += way * System.MathF.Min(1, speed * Time.deltaTime / way.Length());
        transform.rotation = Quaternion.LookRotation(way);
    }
}
