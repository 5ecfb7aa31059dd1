using UnityEngine;

public class EnemyCollider : MonoBehaviour {

	// Use this for initialization
	void Start ()

	
	{
	
	}
	
	// Update is called once per frame
	void Update ()

	
	{
	
	}
	void OnTriggerEnter(Collider col)
	{if(col.gameObject.tag=="Player")
		{print("Enemy");
			// This only raises a static flag. GamePlay clears it and takes one damage step.
			GamePlay.damage=true;}
	}
}
