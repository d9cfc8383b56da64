/*
 * Sets the attached UILabel's title text each time the object is enabled. It adds a Pro suffix for
 * premium builds or players who have bought anything, and uses label color tags.
 */
using UnityEngine;

public class SetTitleText : MonoBehaviour {

    private UILabel SelfLabel;

    private void Awake ( ) {
        SelfLabel = GetComponent<UILabel> ( );
    }

    private void OnEnable ( ) {
        if ( GameManager.Instance.IsPremiumBuild ||
                SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything ) {
            SelfLabel.text = "[FFFF00]Real Truck Driving Simulator[-] [FFCC00]Pro[-]";
        } else {
            SelfLabel.text = "[FFFF00]Real Truck Driving Simulator[-]";
        }
    }

}
