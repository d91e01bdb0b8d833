/*
 * A debug mover that, on each physics step, adds an arrow-key velocity push and, if MoveForce is
 * set, shifts the Rigidbody's position by it.
 */
using UnityEngine;

public class Dev_MoveRigidbody : MonoBehaviour
{
    public float KeyForce = 5;
    public Vector3 MoveForce;
    Vector3 Velocity;
    private Rigidbody myRB;

    private void Start()
    {
        myRB = GetComponent<Rigidbody>();
        // Scaled once here, so the default of 5 adds 0.5 to velocity on each step a key is held;
        // values changed after Start are not scaled.
        KeyForce *= .1f;
    }
    private void FixedUpdate()
    {
        Velocity = Vector3.zero;
        if (KeyForce != 0)
        {
            // Velocity holds only this step's key push and is reset at the start of every
            // step.
            if (Input.GetKey(KeyCode.LeftArrow))
                Velocity += Vector3.left * KeyForce;
            else if (Input.GetKey(KeyCode.RightArrow))
                Velocity += Vector3.right * KeyForce;
            // Left beats right and up beats down when both are held, while a horizontal and a
            // vertical key combine.
            if (Input.GetKey(KeyCode.UpArrow))
                Velocity += Vector3.forward * KeyForce;
            else if (Input.GetKey(KeyCode.DownArrow))
                Velocity += Vector3.back * KeyForce;
        }

        if (MoveForce != Vector3.zero)
            myRB.MovePosition(myRB.position + MoveForce);
        if (Velocity != Vector3.zero)
            myRB.velocity += Velocity;
    }
}
