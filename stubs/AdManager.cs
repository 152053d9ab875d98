// Stand-in for the game's door to the ad network, which isn't rebuilt: no ad is shown. A rewarded
// ad is always ready and counts as watched at once.
using UnityEngine;

public class AdManager : MonoBehaviour {
    public static AdManager current;

    private void Awake() {
        current = this;
    }

    public bool isIncentivizedAvailable() {
        return true;
    }

    /// <summary>
    /// The only caller of GameManager.revive.
    /// </summary>
    public void ShowIncentivizedAdForContinue() {
        print("rewarded ad watched");
        GameManager.instance.revive();
    }

    public void showAd() {
        print("interstitial ad shown");
    }
}
