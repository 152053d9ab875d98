/*
 * At Start, builds nine missions, instantiating one MissionItem per mission under grid alongside a
 * MissionData table indexed by id - 1. Completion is kept in PlayerPrefs as a string of "_id_"
 * tokens and counted into the progress text. Clicking an item opens the popup, playMission hands
 * that mission's data to GameManager, and GameManager later calls missionSucceed or missionFailed,
 * which reopen a popup.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MissionScript : MonoBehaviour {
    public Transform grid;
    public GameObject missionPrefab;
    public static MissionScript instance;
    public TextMeshProUGUI mission;
    public TextMeshProUGUI header;
    public TextMeshProUGUI progress;
    public GameObject missionPopup;

    /// <summary>
    /// Indexed by mission id - 1, so valid ids are 1 to 9.
    /// </summary>
    List<MissionData> missionDatas = new List<MissionData>();

    List<MissionItem> missionItems = new List<MissionItem>();

    int totalcompleted;

    int lastSelectedMissionId = 1;


    /// <summary>
    /// Defaults to "_0_". After completing 1 and 3 it reads "_0__1__3_". The underscores keep "_1_"
    /// from matching inside another id.
    /// </summary>
    public string completedMissions {
        get {
            return PlayerPrefs.GetString("completed", "_0_");
        }
        set {
            PlayerPrefs.SetString("completed", value);
        }
    }
    /// <summary>
    /// Duplicate ids are ignored, so totalcompleted counts each mission once. The tick lookup uses
    /// id - 1, so id must be between 1 and 9.
    /// </summary>
    public void setCompleted(int id) {
        if (!completedMissions.Contains("_" + id + "_")) {
            completedMissions += "_" + id + "_";
            totalcompleted++;
            progress.SetText((totalcompleted) + "/9");
            missionItems[id - 1].tick.SetActive(true);
        }
    }

    // Start is called before the first frame update
    void Start() {
        // Set in Start rather than Awake, so instance is null until this object's first frame.
        instance = this;
        // Runs for i = 1 to 9. Each pass creates the grid item, counts a stored completion and
        // builds that mission's data.
        for (int i = 1; i < 10; i++) {
            GameObject instanceObj = Instantiate(missionPrefab);
            instanceObj.transform.SetParent(grid);
            instanceObj.transform.localScale = Vector3.one;
            bool isCompleted = false;
            if (completedMissions.Contains("_" + i + "_")) {
                isCompleted = true;
                totalcompleted++;
            }
            instanceObj.GetComponent<MissionItem>().SetItem(i, isCompleted);
            //generate mission
            MissionData mission = new MissionData();
            mission.id = i;
            mission.large = false;
            mission.small = false;
            mission.highGravity = false;
            mission.lowGravity = false;
            mission.slippery = false;
            // Fixed mission table: each id gets a target score and at most one modifier flag, and
            // id 9 takes the final else.
            if (i == 1) {
                mission.description = "Reach the height of 24.";
                mission.targetHeight = 24;
            }
            else if (i == 2) {
                mission.description = "Reach the height of 12. -Small shapes.";
                mission.targetHeight = 12;
                mission.small = true;
            }
            else if (i == 3) {
                mission.description = "Reach the height of 30. -Large shapes.";
                mission.targetHeight = 30;
                mission.large = true;
            }
            else if (i == 4) {
                mission.description = "Reach the height of 28. - High gravity.";
                mission.targetHeight = 28;
                mission.highGravity = true;
            }
            else if (i == 5) {
                mission.description = "Reach the height of 20. - Slippery shapes.";
                mission.targetHeight = 20;
                mission.slippery = true;
            }
            else if (i == 6) {
                mission.description = "Reach the height of 28. - Low gravity.";
                mission.targetHeight = 28;
                mission.lowGravity = true;
            }
            else if (i == 7) {
                mission.description = "Reach the height of 40.";
                mission.targetHeight = 40;
            }
            else if (i == 8) {
                mission.description = "Reach the height of 24. -Small shapes.";
                mission.targetHeight = 24;
                mission.small = true;
            }
            else {
                mission.description = "Reach the height of 30. - Slippery shapes.";
                mission.targetHeight = 30;
                mission.slippery = true;
            }

            missionDatas.Add(mission);
            missionItems.Add(instanceObj.GetComponent<MissionItem>());
        }
        // Shows the completed count out of nine once every stored completion has been counted.
        progress.SetText((totalcompleted) + "/9");
    }

    public void closeMissionPopup() {
        missionPopup.SetActive(false);
    }

    /// <summary>
    /// Remembers id so that playMission and the result callbacks act on the mission last shown.
    /// </summary>
    public void openMissionPopup(int id) {
        lastSelectedMissionId = id;
        missionPopup.SetActive(true);
        header.SetText("Challenge " + id);
        mission.SetText(missionDatas[id - 1].description);
    }

    public void playMission() {
        GameManager.instance.playMission(missionDatas[lastSelectedMissionId - 1]);
        missionPopup.SetActive(false);
    }


    public void missionFailed(MissionData data) {
        openMissionPopup(lastSelectedMissionId);
    }

    /// <summary>
    /// Advances the popup to the next mission after the one last selected; after mission 9 no popup
    /// opens.
    /// </summary>
    public void missionSucceed(MissionData data) {
        setCompleted(data.id);
        if (lastSelectedMissionId != 9)
            openMissionPopup(lastSelectedMissionId + 1);
    }
}
