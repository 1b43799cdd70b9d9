/*
 * Moves the object through the children of the path object in child order, looping back to the
 * first child. While stateOn is set, each Update steps toward the current child and turns the
 * object's right axis toward it. Start must run first because it copies path into pathGo.
 */
using UnityEngine;

public class EnemyMovement : MonoBehaviour {

	public float speed = 10f;
	public float angularSpeed = 5f;
	public bool stateOn;
	public GameObject path;

	private GameObject pathGo;
	public int pathNodeIndex;
	public int IndexCurrentNode;
	private Transform transformTargetNode;
	private int layerindex;

	private void foolproof_pathNodeIndex()
	{
		if (pathNodeIndex < 0)
		{
			pathNodeIndex = 0;
		}
		if (pathNodeIndex>= pathGo.transform.childCount)
		{
			pathNodeIndex = pathGo.transform.childCount -1;
		}
	}

	void TakeNode()
	{
		IndexCurrentNode = pathNodeIndex;
	}

	void GetPathNode()
	{
		transformTargetNode = pathGo.transform.GetChild(pathNodeIndex);
	}

	void MoveToNode()
	{
		Vector3 dir = transformTargetNode.position - transform.position;
		// With speed 10 and a 0.02 s frame the step is 0.2 units; a node closer than that counts
		// as reached, and the object does not move in that frame.
		float distThisFrame = speed * Time.deltaTime;
		if (dir.magnitude <= distThisFrame)
		{
			transformTargetNode = null;
			TakeNode();
			return;
		}
		transform. Translate (dir.normalized * distThisFrame , Space.World);

		// The turn is capped at 0.02 radians per frame, not per second.
		transform.right = Vector3.RotateTowards (transform.right, dir.normalized, 0.02f, 0f);

	}

	void UnitBechaiviour ()
	{
		if (stateOn) 
		{
			GetPathNode();
			MoveToNode();
			// The index advances whenever it matches IndexCurrentNode. With both at 0, the first
			// frame moves toward child 0 and the next frame targets child 1.
			if ( pathNodeIndex == IndexCurrentNode)
			{
				pathNodeIndex ++;
			}
			// The index goes back to 0 once the last child has been reached, so the path loops.
			if (pathNodeIndex == pathGo.transform.childCount)
			{
				pathNodeIndex =0;
			}
		}
	}

	void Start () {
		pathGo = path;
	}

	void Update () 
	{
		UnitBechaiviour();
	}
}
