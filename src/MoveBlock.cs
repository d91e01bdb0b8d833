using UnityEngine;

public class MoveBlock : MonoBehaviour
{
    private Vector3 startPos;
    public Vector3 moveDir;
    public int moveDistance;
    public int currentDir = 1;
    public float moveSpeed = 0.1f;

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void FixedUpdate()
    {
        // This runs once per physics step, so moveSpeed is a distance per step, not per second.
        transform.position += moveDir * currentDir * moveSpeed;

        // The direction flips at moveDistance from the start. On the way back the block passes the
        // start, so it swings to both sides of it.
        if(Vector3.Distance(transform.position, startPos) >= moveDistance)
        {
            currentDir *= -1;
        }
    }
}
