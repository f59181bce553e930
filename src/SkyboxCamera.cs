/*
 * Spins the object slowly: 0.3 degrees per second about up and 0.1 degrees per second about left.
 */
using UnityEngine;

public class SkyboxCamera : MonoBehaviour
{
	void Update ()
	{
	    transform.Rotate(Vector3.up, Time.deltaTime * 0.3f);
        transform.Rotate(Vector3.left, Time.deltaTime * 0.1f);
    }
}
