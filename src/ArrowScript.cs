/*
 * Each frame, turns this object to face the target entry selected by GamePlay's parkIndex.
 */
using UnityEngine;

public class ArrowScript : MonoBehaviour 
{
	public Transform[] target;
	private GamePlay play;
	public static int parkIndex;

	void Start () 
	{play=FindObjectOfType(typeof(GamePlay)) as GamePlay;
	}

	void Update ()
	{print("play.parkIndex "+play.parkIndex);
		transform.LookAt(target[play.parkIndex]);
	
	}


}
