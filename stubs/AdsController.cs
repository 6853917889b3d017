// Stand-in for the game's ad service (AdsController): there is no ad service here, so it shows
// nothing and logs one line.
using UnityEngine;

public static class AdsController
{
    public static void ShowAd() { Debug.Log("AdsController: no ad service, no ad shown"); }
}
