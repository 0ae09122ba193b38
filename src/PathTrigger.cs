/*
 * Makes a path segment bounce when the player touches it. OnTriggerEnter picks a target 3 units
 * along the segment's forward axis, and Update eases it there and back. Nivel.DrawPath supplies
 * the level number, which sets the direction for row-end segments.
 */
using UnityEngine;

public class PathTrigger : MonoBehaviour 
{
	#region Private Variables
    private PathState pathState;
    private int levelNum;

    private Transform myTransform;

    private Vector3 originalPos;
    private Vector3 posToMove;
    private Vector3 distanceToMove;

    private const int LEVELS_IN_A_ROW = 5;

    private enum PathState { Nothing, Moving, Returning } 

	#endregion
	
	#region Main Methods

	// Use this for initialization
	void Start () 
	{
        myTransform = GetComponent<Transform>();
        originalPos = myTransform.localPosition;
        // Read once in Start, after DrawPath has already rotated the segment.
        distanceToMove = myTransform.forward * 3;
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Row-end segments alternate: multiples of 10 move backward, other multiples of 5 move
            // forward. Other segments move based on where the player's Z lies relative to the
            // segment.
            if (levelNum % LEVELS_IN_A_ROW == 0)
            {
                if (levelNum % 10 == 0)
                {
                    posToMove = originalPos - distanceToMove;
                }
                else
                    posToMove = originalPos + distanceToMove;
            }
            else
            {
                if (myTransform.position.z < other.transform.position.z)
                    posToMove = originalPos - distanceToMove;
                else
                    posToMove = originalPos + distanceToMove;
            }

            pathState = PathState.Moving;
        }
    }
		
	// Update is called once per frame
	void Update () 
	{
	    switch(pathState)
        {
            case PathState.Nothing:
                return;
            case PathState.Moving:
                // The segment eases at 5.8*deltaTime, switches to returning within 0.1 units, and
                // goes idle within 0.01 of its start.
                myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, posToMove, 5.8f * Time.deltaTime);

                if (Vector3.Distance(myTransform.localPosition, posToMove) < 0.1f)
                {
                    pathState = PathState.Returning;
                }
                break;
            case PathState.Returning:
                myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, originalPos, 5.8f * Time.deltaTime);

                if (Vector3.Distance(myTransform.localPosition, originalPos) < 0.01f)
                {
                    pathState = PathState.Nothing;
                }
                break;
        }
	}
	#endregion

    public void SetLevelNum(int levelNum)
    {
        this.levelNum = levelNum;
    }
}
