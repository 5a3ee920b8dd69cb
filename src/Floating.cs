/*
 * Bobs the object around its starting height every frame: y = originalY + sin(time) ×
 * floatStrength, so 0.25 gives a swing of ±0.25.
 */
using UnityEngine;

public class Floating : MonoBehaviour
{
    public float floatStrength = 0.25f;
    private float originalY;

    void Start()
    {
        originalY = transform.position.y;
    }

    void Update()
    {
        transform.position = new Vector3(transform.position.x,
            originalY + ((float)System.Math.Sin(Time.time) * floatStrength),
            transform.position.z); 
    }
}
