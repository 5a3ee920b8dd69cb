using UnityEngine;

public class CatMull : MonoBehaviour
{
    //starting to set
    private float currentTime;
    private int currentIteration;
    private int totalIteration;
    private Vector3 startPos;
    [SerializeField]
    private Vector3[] listOfPositions;
    [SerializeField]
    private GameObject layerMask;
    private float difference;
    // Start is called before the first frame update
    void Start()
    {
        startPos = gameObject.transform.position;
        difference = layerMask.transform.position.y - startPos.y;
    }

    // Update is called once per frame
    void Update()
    {
        // Each segment lasts one second of time, because currentTime is advanced by deltaTime.
        if (currentTime >= 1)
        {
            //swapping the array
            Vector3 firstPosition = listOfPositions[0];
            listOfPositions[0] = listOfPositions[1];
            listOfPositions[1] = listOfPositions[2];
            listOfPositions[2] = listOfPositions[3];
            listOfPositions[3] = firstPosition;

            currentTime = 0;
            // Three segments count as one loop. After four loops the mask object is raised by the
            // initial gap between it and the particle, and the horizontal offset resets.
            if (currentIteration < 2)
            {
                currentIteration++;
            }
            else
            { 
                if (totalIteration < 3)
                {
                    totalIteration++;
                }
                else
                {
                    Random.Range(-3, 5);
                    layerMask.transform.position = new Vector3(layerMask.transform.position.x,
                    layerMask.transform.position.y + difference, 0);
                    totalIteration = 0;

                
                }
                currentIteration = 0;
            }
        }

        //making it set
        Vector3 movingPattern = new Vector3(-totalIteration * 4, 0f, 0f);
        gameObject.transform.position = Catmull(startPos + listOfPositions[0] + movingPattern, 
                                                startPos + listOfPositions[1] + movingPattern,
                                                startPos + listOfPositions[2] + movingPattern,
                                                startPos + listOfPositions[3] + movingPattern, currentTime);


        currentTime += Time.deltaTime;
        gameObject.transform.rotation *= Quaternion.Euler(0, 0,
            120 * Time.deltaTime);
    }
    /// <summary>
    /// For this function all we are doing is calculating how far the trail should go. By applying the formula for catmull.
    /// </summary> 
    public static Vector3 Catmull(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
    {
        // Uniform Catmull-Rom: at t=0 this gives p1 and at t=1 it gives p2, so the curve passes
        // through the middle two points. The z value is dropped by the Vector2 parameters.
        return (2f * p1 + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (-1f * p0 + 3f * p1 - 3f * p2 + p3) * (t * t * t)) * 0.5f;
    }
}
