/*
 * Moves the object with eased keyboard input on each physics step. The left and right arrows drive
 * x, W and S drive y, and the up and down arrows drive z. Each axis eases toward ±0.2 while its
 * key is held and back to zero once released, and the resulting speed is added to the position.
 */
using UnityEngine;

public class Demo_CamMove : MonoBehaviour
{
    float moveSpeedMax = 0.2f;
    Vector3 mySpeed;



    void Start()
    {

    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            // A Lerp factor of 0.01 closes 1% of the gap per step, so from rest x reaches 0.002
            // after one step. Releasing the keys eases back at 2% per step, twice as fast.
            mySpeed.x = Mathf.Lerp(mySpeed.x, -moveSpeedMax, 0.01f);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            mySpeed.x = Mathf.Lerp(mySpeed.x, moveSpeedMax, 0.01f);
        }
        else
        {
            mySpeed.x = Mathf.Lerp(mySpeed.x, 0.0f, 0.02f);
        }


        if (Input.GetKey(KeyCode.W))
        {
            mySpeed.y = Mathf.Lerp(mySpeed.y, moveSpeedMax, 0.01f);
        }
        else if (Input.GetKey(KeyCode.S))
        {
            mySpeed.y = Mathf.Lerp(mySpeed.y, -moveSpeedMax, 0.01f);
        }
        else
        {
            mySpeed.y = Mathf.Lerp(mySpeed.y, 0.0f, 0.02f);
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {
            mySpeed.z = Mathf.Lerp(mySpeed.z, moveSpeedMax, 0.01f);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            mySpeed.z = Mathf.Lerp(mySpeed.z, -moveSpeedMax, 0.01f);
        }
        else
        {
            mySpeed.z = Mathf.Lerp(mySpeed.z, 0.0f, 0.02f);
        }

        // mySpeed is a fixed offset per step and is not scaled by time, so the distance covered
        // depends on the fixed timestep rate.
        transform.position += mySpeed;


    }
}
