/*
 * A grid cell for one mission: it shows the mission number, shows a tick when the mission is
 * completed, and forwards clicks to MissionScript by id.
 */
using UnityEngine;
using TMPro;

public class MissionItem : MonoBehaviour {
    int id;
    bool unlocked;
    public TextMeshProUGUI text;
    public GameObject tick;
    public void SetItem(int id, bool unlocked) {
        this.id = id;
        this.unlocked = unlocked;
        if (unlocked)
            tick.SetActive(true);
        text.SetText(id.ToString());
    }

    public void clickedMission() {
        MissionScript.instance.openMissionPopup(id);

    }
}
