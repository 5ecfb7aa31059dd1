// Stand-in for the game's ad wrapper (allAds). Ads are not rebuilt: a request prints the ad place
// that was asked for.
using UnityEngine;

public class allAds : MonoBehaviour
{
	public static string MORE_APPS_URL = "https://example.com/more-games";

	public void showAllAds(string place) => print("ad " + place);
}
