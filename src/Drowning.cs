/*
 * Bobs the object up and down around its starting height with a sine of game time, but only while
 * its Cat component reports it drowned.
 */
using UnityEngine;

public class Drowning : MonoBehaviour
{
    public float floatStrength = 0.25f;
    private float originalY;

    void Start()
    {
        originalY = transform.position.y;
    }

    void Update()
    {
        if (GetComponent<Cat>().m_drowned)
        {
            transform.position = new Vector3(transform.position.x,
                originalY + ((float)System.Math.Sin(Time.time) * floatStrength),
                transform.position.z);
        }
    }
}
