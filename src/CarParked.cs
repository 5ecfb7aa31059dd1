/*
 * Awards parking points and reacts to GamePlay's static flags every frame. A raised isParked adds
 * 500 to GamePlay.totalScore and saves it under "Score", positionChanged hides the arrow, and
 * entering an Enemy-tagged trigger raises levelFailedTriq.
 */
using UnityEngine;
using System.Collections;

public class CarParked : MonoBehaviour 
{
	GamePlay play;
	public Rigidbody rb;
	public GameObject[] parkingCollider;
	public GameObject levelUpAnimation;
	public GameObject arrow;
	public static int parked=0;

	void Start () 
	{play=FindObjectOfType(typeof(GamePlay)) as GamePlay;
		levelUpAnimation.SetActive(false);
	}
	

	void Update () 
	{if(GamePlay.isParked)
		{GamePlay.isParked=false;
			play.totalScore+=500;
			PlayerPrefs.SetInt("Score",play.totalScore);
		}
	// Resetting parked to 0 makes collision re-enabling run once for each time the flag is set.
	if (parked==1)
	{parked=0;
		print ("123");
		rb.detectCollisions=true;	
	}
	if(GamePlay.positionChanged)
	{arrow.SetActive(false);
		}
	}
	
	IEnumerator WaitToComplete(float seconds)
	{yield return new WaitForSeconds (seconds);
		GamePlay.levelCompleteTriq=true;
	}

	public void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.tag == "Enemy")
		{
			
			GamePlay.levelFailedTriq = true;
		}
	}
}
