/*
 * Drives the main menu panels: main, settings, rate and exit confirmation. Exit and Escape both
 * open the rate panel with exit set, so Later then leads to the exit confirmation, while RateUs
 * leaves exit unset and Later goes back to the main panel. The settings buttons save the steering
 * choice in PlayerPrefs, triggerAudio toggles global volume, and ad calls are skipped when the
 * boost is purchased.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

	public GameObject exitPanel;
	public GameObject settings;
	public GameObject mainPanel;
	int curLevel;
	public Button volumeBtn;
	AudioSource audio;
	public AudioClip click;
	public GameObject ratePanel;
	public bool exit;
	public allAds allaAdsObj;
	public bool adsOff;
	public GameObject btn1;

	// Use this for initialization
	void Start () 
	{allaAdsObj=FindObjectOfType(typeof(allAds)) as allAds ;
		// With the boost purchased, btn1 is hidden and no ad is requested on entry.
		adsOff=GameDataExample.IsBoostPurchased;
		if(adsOff)
		{btn1.SetActive(false);
		}
		if(adsOff==false)
		{allaAdsObj.showAllAds("entry");}
		exitPanel.SetActive (false);
		settings.SetActive (false);
		ratePanel.SetActive (false);
		audio = GetComponent<AudioSource>();
		// Gameplay pause and result panels leave Time.timeScale at 0, and Home returns here
		// without resetting it.
		Time.timeScale = 1;
	}
	
	// Update is called once per frame
	void Update () 
	{curLevel=PlayerPrefs.GetInt("Levels");
		// GetKeyDown is true only on the frame the key goes down. Setting exit makes "Later" on the
		// rate panel lead to the exit confirmation.
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{exit =true;
			mainPanel.SetActive (false);
			ratePanel.SetActive(true);
		} 
	}

	/// <summary>
	/// The click is played with PlayClipAtPoint, which creates its own temporary source, so it is
	/// not cut off by the scene load that follows.
	/// </summary>
	public void Play()
	{AudioSource.PlayClipAtPoint(click, transform.position);
		if(adsOff==false)
		{allaAdsObj.showAllAds("play");}
		Application.LoadLevel("MadLevel");

	}

	public void Exit()
	{
			exit = true;
		if(adsOff==false)
		{allaAdsObj.showAllAds("exit");}
			mainPanel.SetActive (false);
			ratePanel.SetActive (true);
		
		AudioSource.PlayClipAtPoint(click, transform.position);
	}

	public void RateUs()
	{mainPanel.SetActive (false);
		ratePanel.SetActive (true);
	}

	/// <summary>
	/// Hides the rate panel without showing the main panel again, so the menu is left without a
	/// visible panel when the app regains focus.
	/// </summary>
	public void Now()
	{ratePanel.SetActive (false);
		if(adsOff==false)
		{allaAdsObj.showAllAds("rate");}
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.offroad.truck.transport");

	}

	public void MoreGames()
	{if(adsOff==false)
		{allaAdsObj.showAllAds("moregames");}
		Application.OpenURL (allAds.MORE_APPS_URL);
	}
	public void CloseRatePanel()
	{mainPanel.SetActive (true);
		ratePanel.SetActive (false);
	}
	
	/// <summary>
	/// exit is cleared here so that a later rate-panel visit from RateUs returns to the main panel.
	/// </summary>
	public void Later()
	{
	AudioSource.PlayClipAtPoint(click, transform.position);
		if (exit) 
		{
				exit = false; 
				exitPanel.SetActive (true);
				ratePanel.SetActive (false);
				mainPanel.SetActive(false);
		
		}
		else
		{ratePanel.SetActive (false);
			mainPanel.SetActive (true);
		}
		
		}


	
	public void Yes()
	{AudioSource.PlayClipAtPoint(click, transform.position);
		Application.Quit ();
	}

	public void No()
	{AudioSource.PlayClipAtPoint(click, transform.position);
		exitPanel.SetActive (false);
		mainPanel.SetActive (true);
	}

	public void ClosePlayPanel()
	{AudioSource.PlayClipAtPoint(click, transform.position);
		mainPanel.SetActive (true);
	}

	public void Settings()
	{AudioSource.PlayClipAtPoint(click, transform.position);
		settings.SetActive (true);
		mainPanel.SetActive (false);
	}

	public void CloseSettingPanel()
	{AudioSource.PlayClipAtPoint(click, transform.position);
	settings.SetActive(false);
	mainPanel.SetActive (true);
	}

	/// <summary>
	/// The choice is saved under the "optSteering" key and persists between sessions.
	/// </summary>
	public void optTouch()
	{AudioSource.PlayClipAtPoint(click, transform.position);
		PlayerPrefs.SetString("optSteering","Touch");
	mainPanel.SetActive (true);
	settings.SetActive (false);
	}

	public void optSteer()
	{AudioSource.PlayClipAtPoint(click, transform.position);
		PlayerPrefs.SetString("optSteering","Steer");
	mainPanel.SetActive (true);
	settings.SetActive (false);
	}

	/// <summary>
	/// AudioListener.volume affects all audio. Any value above 0 counts as on, and each branch
	/// loads the matching "off" or "on" sprite from Resources for the button.
	/// </summary>
	public void triggerAudio()
	{if(AudioListener.volume>0)
		{AudioListener.volume=0;
			volumeBtn.GetComponent<Image>().sprite=Resources.Load<Sprite>("off");
		}
		else
		{AudioListener.volume=1;
			volumeBtn.GetComponent<Image>().sprite=Resources.Load<Sprite>("on");
		}

	}

}
