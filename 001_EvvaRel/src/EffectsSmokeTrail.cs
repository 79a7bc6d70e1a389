/*
 * Draws a rising smoke trail with the required LineRenderer, growing from two vertices up to
 * numberOfPoints. Every updateSpeed seconds the stored points and their drift directions shift one
 * slot back, the last one dropping off once the trail is full, and the head gets a fresh random
 * direction. Every frame the non-head points drift along their directions while the head stays
 * pinned to this transform. Once the trail is full, the material's texture scrolls so the stepping
 * is less visible.
 */
using UnityEngine;

[RequireComponent (typeof(LineRenderer))] 
public class EffectsSmokeTrail : MonoBehaviour 
{
    //public para
    public int numberOfPoints = 15;
    public float updateSpeed = 0.5f;
    public float riseSpeed = 20;
    public float spread = 15;

    //priv para
    LineRenderer line;
    Transform tr;
    Vector3[] positions;
    Vector3[] directions;
    float timeSinceUpdate;
    Material lineMaterial;
    float lineSegment;
    private int currentNumberOfPoints = 2;
    bool allPointsAdded;
    Vector3 tempVec;

    void OnEnable()
    {
        tr = transform;
        line = GetComponent<LineRenderer>();
        lineMaterial = line.material;

        // Texture width of one segment: for example, 15 points gives about 0.067.
        lineSegment = 1f / numberOfPoints;

        positions = new Vector3[numberOfPoints];
        directions = new Vector3[numberOfPoints];           

        line.SetVertexCount(currentNumberOfPoints);

        for (int i = 0; i < currentNumberOfPoints; i++) 
        {
            tempVec = GetSmokeVec();

            directions[i] = tempVec;
            positions[i] = tr.position;
            line.SetPosition(i, positions[i]);
        }
    }

    void Update () 
    {
        timeSinceUpdate += Time.deltaTime;

        //Calculate the position of all the trail points based on their given direction
        if (timeSinceUpdate > updateSpeed)
        {
            // Subtracting instead of zeroing keeps leftover time, so the step rate stays steady.
            timeSinceUpdate -= updateSpeed;
            if (!allPointsAdded) 
            {
                currentNumberOfPoints++;
                line.SetVertexCount(currentNumberOfPoints);

                tempVec = GetSmokeVec();

                directions[0] = tempVec;
                // The new head starts at the emitter, and the shift below copies it into slot 1,
                // so the new segment begins with zero length.
                positions[0] = tr.position;
                line.SetPosition (0, positions [0]);
            }

            if (!allPointsAdded) 
            {
                if ( currentNumberOfPoints == numberOfPoints)
                {
                    allPointsAdded = true;
                }
            }

            for (int i = currentNumberOfPoints - 1; i > 0 ; i--)
            { 
                tempVec = positions[i - 1];
                positions[i] = tempVec;

                tempVec = directions[i - 1];
                directions[i] = tempVec;
            }

            tempVec = GetSmokeVec ();

            directions[0] = tempVec;
        }

        //Move all positions on their current direction
        for (int i = 1; i < currentNumberOfPoints; i++) 
        {
            tempVec = positions[i];
            tempVec += directions[i] * Time.deltaTime;
            positions[i] = tempVec;   
            line.SetPosition(i, positions[i]);
        } 

        positions[0] = tr.position;
        line.SetPosition (0, tr.position);    

        if (allPointsAdded) 
        {
            // The offset runs from 0 up to one segment width across each step, then jumps back as
            // the points shift.
            lineMaterial.mainTextureOffset = new Vector2(lineSegment * (timeSinceUpdate / updateSpeed), lineMaterial.mainTextureOffset.y);
        }              
    }

    //Returns a vector in a random direction
    Vector3 GetSmokeVec()
    {
        Vector3 resultVec = new Vector3(0, 0, 0);

        resultVec.x = Random.Range(-1f, 1f);
        // Starting y at 0 keeps the random part in the upper half. With spread 15 and riseSpeed
        // 20, the velocity has x in −15..15 and y in 20..35 units per second.
        resultVec.y = Random.Range(0f, 1f);
        resultVec.Normalize();

        resultVec *= spread;
        resultVec.y += riseSpeed;

        return resultVec;
    }
}
