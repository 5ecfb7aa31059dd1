/*
 * Runs one level. Start reads MadLevel.arguments to choose the first parking spot, the first oil
 * drum pair and how many unloads are needed, and Update works as a per-frame state machine over
 * static flags that other scripts raise. An unload shows two drums, hides the current spot and
 * either moves to the next spot or, once count reaches 0, raises levelCompleteTriq. Update
 * consumes the complete and failed flags by freezing the vehicle, setting Time.timeScale to 0 and
 * showing a result panel. The button methods set time scale back to 1 before reloading or changing
 * scene.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class GamePlay : MonoBehaviour 
{
	public GameObject Players;
	VehicleCamera vehicleCamera;
	public GameObject[] parking;
	/// <summary>
	/// Index into parking of the active spot; Update copies it to ArrowScript.parkIndex every
	/// frame.
	/// </summary>
	[HideInInspector]
	public int parkIndex;
	[HideInInspector]
	public int vehicleIndex ;
	[HideInInspector]
	public int totalScore;
	[HideInInspector]
	public int level;
	 /// <summary>
	 /// One-based position of the next drum pair, so an unload shows oilDrums[drum-1] and
	 /// oilDrums[drum].
	 /// </summary>
	 [HideInInspector]
	public int drum;

	public Text score;
	public Text time;
	[HideInInspector]
	public bool onTrack;
	public static bool levelCompleteTriq;
	public static bool levelFailedTriq;
	public GameObject success;
	public GameObject fail;
	public GameObject pause;
	bool completed;
	public Transform vehiclePosition;
	ArrowScript arrow;
	public static bool damage;
	public static bool failed;
	     public static bool parked=false;
	public Image progressBar;
	public static bool positionChanged;
	public GameObject[] arrows;
	public Text successScore;
	public Text failedScore;
	public Text levelNumber;
	public static bool isParked;
	public static bool isReadToUnload;
	public GameObject[] currentLevelParking;
	public GameObject[] oilDrums;
	public allAds allAdsObj;
	public bool adsOff;
	public bool adsTrig;
	/// <summary>
	/// Unloads still needed; when it reaches 0, Update raises levelCompleteTriq.
	/// </summary>
	[HideInInspector]
	public int count;
	public GameObject levelUpSound;
	public GameObject backgroundMusic;
	private float sec;


	void Start () 
	{
		// When the boost is purchased, adsOff skips every showAllAds call in this class.
		adsOff=GameDataExample.IsBoostPurchased;
		allAdsObj=FindObjectOfType(typeof(allAds)) as allAds;
		if(!adsOff)
		{allAdsObj.showAllAds("loading");}
		// Pause and the result panels set time scale to 0, and Time.timeScale keeps its value
		// across scene loads.
		Time.timeScale=1f;
		// The bar starts full, and each damage hit removes a quarter of it.
		progressBar.fillAmount=1f;
		for(int h=0;h<oilDrums.Length;h++)
		{oilDrums[h].SetActive(false);
		}

		isReadToUnload=false;
		isParked=false;
		backgroundMusic.SetActive(true);
		levelUpSound.SetActive(false);

		success.SetActive (false);
		fail.SetActive (false);
		pause.SetActive (false);
		
		positionChanged = false;
		totalScore=PlayerPrefs.GetInt("Score");
		for(int i=0; i<arrows.Length;i++)
		{arrows[i].SetActive(false);
		}
		vehicleCamera= FindObjectOfType(typeof(VehicleCamera))as VehicleCamera;
		arrow = FindObjectOfType(typeof(ArrowScript)) as ArrowScript;
		for(int j=0;j<parking.Length; j++)
		{parking[j].SetActive(false);
		}
		// Example: argument "3" gives parkIndex 2, drum 5 and count 2, so parking[2] is shown
		// first and the level needs two unloads.
		if (MadLevelManager.MadLevel.arguments == "1") 
		{level=1;
			parkIndex=0;
			drum=1;
			count=1;
		}
		else if(MadLevelManager.MadLevel.arguments == "2")
		{level=2;
			parkIndex=1;
			drum=3;
			count=1;
		}
		else if(MadLevelManager.MadLevel.arguments == "3")
		{level=3;
			parkIndex=2;
			drum=5;
			count=2;
		}
		else if(MadLevelManager.MadLevel.arguments == "4")
		{level=4;
			parkIndex=3;
			drum=7;
			count=2;
		}
		else if(MadLevelManager.MadLevel.arguments == "5")
		{level=5;
			parkIndex=4;
			drum=9;
			count=1;
		}
		else if(MadLevelManager.MadLevel.arguments == "6")
		{level=6;
			parkIndex=2;
			drum=5;
			count=1;
		}
		else if (MadLevelManager.MadLevel.arguments == "7") 
		{level=7;
			parkIndex=3;
			drum=7;
			count=2;
		}
		else if (MadLevelManager.MadLevel.arguments == "8") 
		{level=8;
			parkIndex=1;
			drum=3;
			count=2;
		}
		else if (MadLevelManager.MadLevel.arguments == "9") 
		{level=9;
			parkIndex=2;
			drum=5;
			count=2;
		}
		else if (MadLevelManager.MadLevel.arguments == "10")
		{level=10;
			parkIndex=3;
			drum=7;
			count=2;
		}
		else if (MadLevelManager.MadLevel.arguments == "11") 
		{level=11;
			parkIndex=1;
			drum=3;
			count=2;
		}
		else if (MadLevelManager.MadLevel.arguments == "12") 
		{level=12;
			parkIndex=2;
			drum=5;
			count=2;
		}
		// For an argument not listed above, the fields stay 0, so parking[0] is shown and count 0
		// raises levelCompleteTriq on the first Update.
		parking[parkIndex].SetActive(true);

	}
	/// <summary>
	/// Pads single digits with a leading zero, so 7 becomes "07" and 12 stays "12".
	/// </summary>
	string doubleDigitFormat(uint value)
	{if(value>9)
		{return value.ToString();}
		else
		{return "0" +value.ToString();}
	}

	float timeLeft=500;
	/// <summary>
	/// Seconds left on the countdown; it only decreases inside convertToHHMMSS.
	/// </summary>
	float interval=350;
	/// <summary>
	/// Besides formatting, each call subtracts the frame time from interval, so calling it once per
	/// frame drives the countdown. Example: 349.7 gives secs 49.7 and mins 5, and the uint casts
	/// truncate this to "05:49".
	/// </summary>
	public string convertToHHMMSS(float seconds) 
	{
		interval -= Time.deltaTime;
		sec=Mathf.FloorToInt(interval);
		float secs = seconds % 60;
		float mins = Mathf.Floor((seconds % 3600) / 60);
		float hours = Mathf.Floor(seconds / 3600);
		string gethr = (hours == 0) ? string.Empty : doubleDigitFormat((uint)hours) + ":";
		string getmin = (mins > 0) ? doubleDigitFormat((uint)mins) : "00";
		string getsec = (secs > 0) ? ":" + doubleDigitFormat((uint)secs) : ":00";
		return gethr + getmin + getsec;
	}
	void Update () 
	{if(success.activeSelf&&adsTrig==false)
		{if(adsOff==false)
			{allAdsObj.showAllAds("success");}
			adsTrig=true;}
		if(fail.activeSelf&&adsTrig==false)
		{if(adsOff==false)
			{allAdsObj.showAllAds("fail");}
			adsTrig=true;
			}
		if (timeLeft <= 0) 
		{
			GamePlay.levelFailedTriq = true;
		}
		time.text =convertToHHMMSS(interval);
		score.text =PlayerPrefs.GetInt("Score").ToString();
		levelNumber.text="Level "+level.ToString();
		// Once the countdown reaches zero, the display is pinned to "00:00" and the level fails.
		if (interval <= 0f) 
		{
			time.text = "00:00";
			levelFailedTriq = true;
		}
		// Example with drum 5 and count 2: oilDrums[4] and oilDrums[5] appear and parking[2] is
		// hidden. count drops to 1, so drum becomes 7 and parking[3] is shown. The next unload
		// shows oilDrums[6] and oilDrums[7], and count reaches 0.
		if(isReadToUnload)
		{print("level "+level);
			isReadToUnload=false;
			oilDrums[drum-1].SetActive(true);
			oilDrums[drum].SetActive(true);
			Destroy(GameObject.Find("Item[Button](Clone)"));
			parking[parkIndex].SetActive(false);
			if(count>0)
			{count --;
			}
		if(count>0)
		{drum=drum+2;
			parkIndex++;
			parking[parkIndex].SetActive(true);
					
		}
			

			Players.GetComponent<Rigidbody>().constraints=RigidbodyConstraints.None;
		
		}
		if(count==0)
		{
			levelCompleteTriq=true;
			
			
			}

		// Moves the target to a second spot chosen per level, hiding the spot just before it.
		// Example: argument "3" shows parking[5] and hides parking[4], so every parkIndex set here
		// must be at least 1.
		if(parked)
		{positionChanged=true;
			if (MadLevelManager.MadLevel.arguments == "1") 
			{
				vehicleIndex = 0;
				parkIndex=1;
			}
			if (MadLevelManager.MadLevel.arguments == "2")
			{
				vehicleIndex = 1;
				parkIndex=3;
			}
			if (MadLevelManager.MadLevel.arguments == "3")
			{
				vehicleIndex = 2;
				parkIndex=5;
			}
			if (MadLevelManager.MadLevel.arguments == "4")
			{
				vehicleIndex = 3;
				parkIndex=7;
			}
			if (MadLevelManager.MadLevel.arguments == "5")
			{
				vehicleIndex = 4;
				parkIndex=9;
			}
			if (MadLevelManager.MadLevel.arguments == "6")
			{
				vehicleIndex = 5;
				parkIndex = 11;
			}
			if (MadLevelManager.MadLevel.arguments == "7") 
			{
				vehicleIndex = 0;
				parkIndex=3;
			}
			if (MadLevelManager.MadLevel.arguments == "8")
			{
				vehicleIndex = 1;
				parkIndex=5;
			}
			if (MadLevelManager.MadLevel.arguments == "9")
			{
				vehicleIndex = 2;
				parkIndex=7;
			}
			if (MadLevelManager.MadLevel.arguments == "10")
			{
				vehicleIndex = 3;
				parkIndex=9;
			}
			if (MadLevelManager.MadLevel.arguments == "11")
			{
				vehicleIndex = 4;
				parkIndex=11;
			}
			if (MadLevelManager.MadLevel.arguments == "12")
			{
				vehicleIndex = 5;
				parkIndex=9;
			}
			parked=false;
			parking[parkIndex-1].SetActive(false);
			parking[parkIndex].SetActive(true);
		}
		// ArrowScript reads this static value to pick its target.
		ArrowScript.parkIndex=parkIndex;
		// The vehicle is frozen and time is stopped before leaving. WaitForAnimation waits in real
		// time, so its two seconds still pass at time scale 0. It checks completed only after its
		// yield, by which point MarkLevelCompleted has already set it.
		if (levelCompleteTriq)
		{
			backgroundMusic.SetActive(false);
			levelUpSound.SetActive(true);
			successScore.text =totalScore.ToString();
			levelCompleteTriq = false;
			Players.GetComponent<Rigidbody>().constraints=RigidbodyConstraints.FreezeAll;
			success.SetActive(true);
			Time.timeScale = 0;
			StartCoroutine(WaitForAnimation ());
			MarkLevelCompleted ();
		}  
		if (levelFailedTriq)
		{
			backgroundMusic.SetActive(false);
			failedScore.text =totalScore.ToString();
			levelFailedTriq = false;
			Time.timeScale = 0;
			Players.GetComponent<Rigidbody>().constraints=RigidbodyConstraints.FreezeAll;
			fail.SetActive(true);
		} 
		// A raised failed empties the bar and goes through the same failure path on this frame.
		if(failed)
		{progressBar.fillAmount=0f;
			failed=false;
			levelFailedTriq=true;
		}
		// Starting full, four hits leave the bar at 0.75, 0.5 (yellow), 0.25 (red) and then 0,
		// which fails the level.
		if(damage)
		{damage=false;
			print("damage "+damage);
			progressBar.fillAmount=progressBar.fillAmount-0.25f;
			if(progressBar.fillAmount<=0.5)
			{progressBar.color = Color.yellow;
			}
			if(progressBar.fillAmount<=0.25)
			{progressBar.color = Color.red;
			}
			if(progressBar.fillAmount<=0f)
			{levelFailedTriq = true;
			}
		}
	}
	/// <summary>
	/// Time scale goes back to 1 before the load so the next scene does not start paused.
	/// </summary>
	public void Next()
	{Time.timeScale =1;
		success.SetActive (false);
		Application.LoadLevel("MadLevel");
		
	}
	public void Home()
	{MadLevelManager.MadLevel.LoadLevelByName("MainMenu");
	}
	
	

	public void Retry()
	{Time.timeScale = 1;
		fail.SetActive (false);
		Application.LoadLevel(Application.loadedLevel);
	}

	public void Pause()
	{Time.timeScale = 0;
		pause.SetActive (true);
	}

	public void Resume()
	{pause.SetActive (false);
		Time.timeScale =1;
	}

	public void Rate()
	{Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.offroad.truck.transport");
	}

	public void Restart()
	{Time.timeScale =1;
		Application.LoadLevel(Application.loadedLevel);
	}
	
	/// <summary>
	/// Records the current level as completed in the MadLevel profile and sets the completed flag
	/// that WaitForAnimation reads.
	/// </summary>
	void MarkLevelCompleted ()
	{
		MadLevelManager.MadLevelProfile.SetCompleted(MadLevelManager.MadLevel.currentLevelName, true);
		this.completed = true;
	}
	
	/// <summary>
	/// After two real seconds it moves on in this order: it continues through an extension if one
	/// is present and allowed, otherwise it loads the next level in the group, and otherwise it
	/// opens the level select screen.
	/// </summary>
	IEnumerator WaitForAnimation ()
	{
		
		yield return new WaitForSecondsRealtime(2);
		
		if (completed)
		{
			completed = false;
			if (MadLevelManager.MadLevel.hasExtension && MadLevelManager.MadLevel.CanContinue()) 
			{
				MadLevelManager.MadLevel.Continue();
			}
			else if (MadLevelManager.MadLevel.HasNextInGroup(MadLevelManager.MadLevel.Type.Level)) 
			{
				MadLevelManager.MadLevel.LoadNextInGroup(MadLevelManager.MadLevel.Type.Level);
			}
			else 
			{
				LoadLevelSelectScreen();
			}
		} 
		else 
		{
			LoadLevelSelectScreen();
		}
	}
	
	/// <summary>
	/// Uses the level named "MadLevel" if the configuration has one. Otherwise it picks the
	/// lowest-ordered level of type Other in the current group, and it logs an error when there is
	/// none.
	/// </summary>
	public void LoadLevelSelectScreen()
	{
		if (MadLevelManager.MadLevel.activeConfiguration.FindLevelByName("MadLevel") != null) {
			MadLevelManager.MadLevel.LoadLevelByName("MadLevel");
		} else {
			string name = MadLevelManager.MadLevel.currentGroupName;
			MadLevelManager.MadLevelConfiguration.Group group = MadLevelManager.MadLevel.activeConfiguration.FindGroupByName(name);
			var elements = from level in MadLevelManager.MadLevel.activeConfiguration.levels
					where level.groupId == @group.id && level.type == MadLevelManager.MadLevel.Type.Other
					orderby level.order
					select level;
			MadLevelManager.MadLevelConfiguration.Level first = elements.FirstOrDefault();
			
			if (first != null) {
				MadLevelManager.MadLevel.LoadLevelByName(first.name);
			} else {
				Debug.LogError("Cannot found level to get back to :-(");
			}
		}
	}


}
