/*
 * Runs the stacking game by spawning a shape at spawnPosY and letting the player drag it sideways
 * with the mouse. On release the shape is dropped, and Update waits until it has stood still long
 * enough before freezing it, updating the score from its "toppoint" child, scrolling the camera
 * and spawning the next shape. A run starts through startGame or playMission and ends through
 * endGame or the mission callbacks, which hand control back to MissionScript. targetObj,
 * targetObjScript, spawnPosY, score and the waitCurrentObjectLocation flag are shared by Update,
 * the coroutines and the reset methods, so each reset path rewrites most of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;
using TMPro;
using DG.Tweening;

/// <summary>
/// Update returns at once in any state other than ingame, so lobby and end screens freeze all input
/// and settling checks.
/// </summary>
public enum GameState { lobby, ingame, end }
/// <summary>
/// targetHeight is in score units, the same scale as score. large and small are read by createObj,
/// the gravity flags on release in Update, and slippery by playMission.
/// </summary>
public struct MissionData {
    public int id;
    public string description;
    public int targetHeight;
    public bool large;
    public bool small;
    public bool highGravity;
    public bool lowGravity;
    public bool slippery;
}
public class GameManager : MonoBehaviour {
    public GameState gameState;
    public GameObject lobbypanel, gamepanel, endpanel, missionPanel, reviveButton;
    public GameObject heightCalculator, line, rainbow, nextSprite;
    public TextMeshPro heightCalculatorText, perfectText;
    public TextMeshProUGUI scoreText, highScoreText;
    /// <summary>
    /// World y at which new shapes and rainbows appear. It rises by 1.35 with each camera scroll
    /// and is reset to 3.5 by every reset path.
    /// </summary>
    float spawnPosY = 3.5f;
    /// <summary>
    /// objects and sprites are parallel lists: sprites[i] is the "next" preview for objects[i], so
    /// createObj needs sprites to have at least objects.Count entries.
    /// </summary>
    public List<GameObject> objects, sprites;
    /// <summary>
    /// Assigned in Awake, so it is null for any caller running before this component has woken.
    /// </summary>
    public static GameManager instance;
    /// <summary>
    /// holding is true between mouse down and mouse up; moveAllowed is true from spawn until
    /// release.
    /// </summary>
    bool holding, moveAllowed;
    /// <summary>
    /// Set by waitForLocation 0.2 s after release and cleared once the shape is frozen or the run
    /// ends.
    /// </summary>
    bool waitCurrentObjectLocation;
    bool justHitLine;
    bool waitingStart;
    bool usedRevive;
    public PhysicsMaterial2D physicMat;

    /// <summary>
    /// -1 means no preview has been chosen yet, so createObj picks a random prefab instead.
    /// </summary>
    int nextObjIndex = -1;

    bool isMissionActive;
    MissionData activeMissionData;


    private void Awake() {
        instance = this;
        gameState = GameState.lobby;
    }

    /// <summary>
    /// Seconds of near-zero motion counted for the current shape; cleared when the threshold is
    /// reached and when a new wait begins.
    /// </summary>
    float objectStopDuration = 0;
    int score;
    // Update is called once per frame
    Vector3 offset;
    GameObject targetObj;
    ObjectScript targetObjScript;
    private void Update() {
        if (gameState != GameState.ingame)
            return;
        if (waitCurrentObjectLocation) {
            // A shape counts as still while its linear speed and angular velocity are both below
            // 0.05.
            if (targetObjScript && targetObjScript.getSpeedMagnitude() < 0.05f && targetObjScript.getAngularSpeed() < 0.05f) {
                //time since zero speed
                objectStopDuration += Time.deltaTime;
                // After more than 0.7 s of stillness the shape becomes Static, so later shapes
                // landing on it cannot push it.
                if (objectStopDuration > 0.7f) {
                    objectStopDuration = 0;
                    waitCurrentObjectLocation = false;
                    targetObjScript.setBodyType(RigidbodyType2D.Static);
                    float toppointheight = targetObj.transform.Find("toppoint").transform.position.y;
                    // Score is the toppoint height times 3, truncated, plus 10. For example, y =
                    // 4.2 gives (int)12.6 + 10 = 22. It only ever rises, and the mission target is
                    // checked only when it does.
                    if ((int)(toppointheight * 3) + 10 > score) {
                        score = (int)(toppointheight * 3) + 10;
                        heightCalculator.transform.DOMove(new Vector2(heightCalculator.transform.position.x, toppointheight), 0.5f);
                        heightCalculatorText.SetText(score.ToString());
                        if (isMissionActive && score >= activeMissionData.targetHeight) {
                            missionSucceed();
                        }
                    }
                    // If the top comes within 1.35 units of the camera, the camera pans up 1.35
                    // over 1 s and the spawn height moves up with it, keeping the spawn point in
                    // the same place on screen.
                    if (Mathf.Abs(Camera.main.transform.position.y - toppointheight) < 1.35f) {
                        Camera.main.transform.DOMove(new Vector3(0, Camera.main.transform.position.y + 1.35f, -10), 1);
                        spawnPosY += 1.35f;
                    }
                    //check for perfect
                    if (toppointheight >= line.transform.position.y) {
                        //hit line
                        int rnd = Random.Range(0, 8);
                        if (rnd == 0 || rnd == 2)
                            perfectText.SetText("Wow!");
                        else if (rnd == 1)
                            perfectText.SetText("Amazing!");
                        else if (rnd == 3)
                            perfectText.SetText("Perfect!");
                        else if (rnd == 4)
                            perfectText.SetText("Great!");
                        else if (rnd == 5)
                            perfectText.SetText("Nice!");
                        else if (rnd == 6)
                            perfectText.SetText("Good!");
                        else if (rnd == 7)
                            perfectText.SetText("Superb!");

                        // Pops the praise text in to scale 1 over 0.2 s, holds it for 1 s, then
                        // shrinks it to 0.
                        Sequence effectSequence = DOTween.Sequence();
                        effectSequence.Append(perfectText.transform.DOScale(1, 0.2f));
                        effectSequence.AppendInterval(1);
                        effectSequence.Append(perfectText.transform.DOScale(0, 0.1f));

                        perfectText.transform.position = line.transform.position + new Vector3(0, 1, 0);
                        // The line jumps 4 to 7 units higher, and the next shape comes after 1 s
                        // instead of immediately.
                        line.transform.DOMove(new Vector3(0, line.transform.position.y + Random.Range(4f, 7f), 0), 1);
                        dropRainbow();
                        justHitLine = true;
                        heightCalculatorText.SetText(score.ToString());
                        if (gameState == GameState.ingame)
                            StartCoroutine(waitAndCreateObj(1f));
                    } else if (gameState == GameState.ingame) { createObj(); }

                }
            }
            else if (Camera.main.WorldToScreenPoint(targetObj.transform.position).y < -4) {
                //end game
                if (isMissionActive) missionFailed();
                else endGame();
                return;

            }

        }

        if (moveAllowed && targetObj && targetObjScript) {//touch to move
            if (Input.GetMouseButtonDown(0)) {
                holding = true;
                offset = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                targetObjScript.setLineRenderer(true);
            }
            else if (Input.GetMouseButtonUp(0)) {
                holding = false;
                moveAllowed = false;
                // Releasing drops the shape as a Dynamic body and ends dragging until createObj
                // spawns the next one. In missions, gravity is scaled: a scale of 1 becomes 2 in
                // high gravity or about 0.33 in low gravity.
                targetObjScript.setBodyType(RigidbodyType2D.Dynamic);
                targetObjScript.setLineRenderer(false);

                if (isMissionActive) {
                    if (activeMissionData.highGravity) {
                        //increase gravity in high gravity mode
                        targetObjScript.rb.gravityScale *= 2;
                    }
                    if (activeMissionData.lowGravity) {
                        //decrease gravity in low gravity mode
                        targetObjScript.rb.gravityScale /= 3;
                    }
                }

                // The 0.2 s delay keeps the shape's motionless moment at release from being
                // counted as settling time.
                StartCoroutine(waitForLocation());
            }
            else if (holding) {
                // Only x follows the pointer; y stays at the spawn height until release.
                targetObj.transform.position = new Vector2((Camera.main.ScreenToWorldPoint(Input.mousePosition)).x - offset.x, targetObj.transform.position.y);

            }
        }
    }

    /// <summary>
    /// A revive is offered once per run, and only when a rewarded ad is available. Otherwise the
    /// camera zooms out to an orthographic size of 10 to show the tower. The best score is kept in
    /// PlayerPrefs under "best".
    /// </summary>
    void endGame() {
        if (!usedRevive && AdManager.current.isIncentivizedAvailable()) {
            reviveButton.SetActive(true);
        }
        else {
            Camera.main.DOOrthoSize(10, 1);
        }
        gameState = GameState.end;
        endpanel.SetActive(true);
        gamepanel.SetActive(false);
        waitCurrentObjectLocation = false;
        scoreText.SetText(score.ToString());
        int highscore = PlayerPrefs.GetInt("best", 0);
        if (score > highscore) {
            highscore = score;
            PlayerPrefs.SetInt("best", highscore);
        }
        highScoreText.SetText(highscore.ToString());
    }

    /// <summary>
    /// Only starts the ad; the run resumes when revive is called.
    /// </summary>
    public void clickedRevive() {
        reviveButton.SetActive(false);
        usedRevive = true;
        AdManager.current.ShowIncentivizedAdForContinue();
    }

    public void revive() {
        StartCoroutine(waitAndRevive());
    }

    /// <summary>
    /// Resumes the same run after 0.2 s with a fresh shape at the current spawn height, keeping the
    /// tower and the score.
    /// </summary>
    IEnumerator waitAndRevive() {
        yield return new WaitForSeconds(0.2f);
        holding = false;
        endpanel.SetActive(false);
        gamepanel.SetActive(true);
        gameState = GameState.ingame;
        createObj();

    }

    IEnumerator waitForLocation() {
        yield return new WaitForSeconds(.2f);
        objectStopDuration = 0;
        waitCurrentObjectLocation = true;
    }

    IEnumerator waitAndCreateObj(float time) {
        yield return new WaitForSeconds(time);
        createObj();
    }

    /// <summary>
    /// waitingStart ignores repeated taps during the 0.5 s start delay.
    /// </summary>
    public void startGame() {
        if (!waitingStart) {
            waitingStart = true;
            StartCoroutine(startWithDelay());
        }
    }
    IEnumerator startWithDelay() {
        yield return new WaitForSeconds(0.5f);
        isMissionActive = false;
        lobbypanel.SetActive(false);
        gamepanel.SetActive(true);
        gameState = GameState.ingame;
        waitingStart = false;
        // isMissionActive was cleared just above, so friction is always set back to 0.9, undoing a
        // slippery mission's 0.3 on this shared material.
        if (!isMissionActive || !activeMissionData.slippery) {
            physicMat.friction = 0.9f;
        }
        createObj();
    }

    /// <summary>
    /// The rainbow appears at spawn height above the shape that just hit the line.
    /// </summary>
    void dropRainbow() {
        GameObject rainbowInstance = Instantiate(rainbow);
        rainbowInstance.transform.position = new Vector3(targetObj.transform.position.x, spawnPosY, 0);
    }

    /// <summary>
    /// Spawns the prefab shown in the last preview, hides that preview, then picks and shows the
    /// next one. Mission scaling multiplies or divides scale and line width by 1.5, so a scale of 1
    /// becomes 1.5 or about 0.67.
    /// </summary>
    void createObj() {
        int count = objects.Count;
        if (nextObjIndex != -1) {
            targetObj = Instantiate(objects[nextObjIndex]);
            sprites[nextObjIndex].SetActive(false);
        }
        else {
            targetObj = Instantiate(objects[Random.Range(0, count)]);
        }
        targetObjScript = targetObj.GetComponent<ObjectScript>();
        targetObj.transform.position = new Vector3(0, spawnPosY, 0);
        moveAllowed = true;

        nextObjIndex = Random.Range(0, count);
        sprites[nextObjIndex].SetActive(true);

        if (isMissionActive) {
            if (activeMissionData.large) {
                targetObj.transform.localScale *= 1.5f;
                targetObjScript.lr.startWidth *= 1.5f;
            }
            if (activeMissionData.small) {
                targetObj.transform.localScale /= 1.5f;
                targetObjScript.lr.startWidth /= 1.5f;
            }
        }
    }

    /// <summary>
    /// Returns to the lobby after an ad, destroying every object tagged "object" and restoring the
    /// camera, line, spawn height, score, preview and revive state.
    /// </summary>
    public void clickedRestart() {
        AdManager.current.showAd();
        Camera.main.DOOrthoSize(5.5f, 0.5f);
        endpanel.SetActive(false);
        lobbypanel.SetActive(true);
        targetObjScript = null;
        targetObj = null;
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("object"))
            Destroy(go);

        foreach (GameObject gameObject in sprites) {
            gameObject.SetActive(false);
        }

        Camera.main.transform.position = new Vector3(0, 0, -10);
        line.transform.position = Vector3.zero;
        spawnPosY = 3.5f;
        heightCalculator.transform.position = new Vector2(heightCalculator.transform.position.x, -3.95f);
        score = 0;
        nextObjIndex = -1;
        usedRevive = false;
        heightCalculatorText.SetText("0");
    }

    /// <summary>
    /// Performs the same reset as a restart but starts a mission directly. The line is placed at
    /// the height that maps back to the target score: (targetHeight - 10) / 3, so 24 gives about
    /// 4.67, where the score is (int)14 + 10 = 24.
    /// </summary>
    public void playMission(MissionData data) {
        activeMissionData = data;
        GameAnalytics.NewDesignEvent("play_mission", data.id);
        print("play mission" +" " + data.id);
        missionPanel.SetActive(false);
        endpanel.SetActive(false);
        lobbypanel.SetActive(false);
        gamepanel.SetActive(true);
        targetObjScript = null;
        targetObj = null;
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("object"))
            Destroy(go);

        foreach (GameObject gameObject in sprites) {
            gameObject.SetActive(false);
        }

        Camera.main.transform.position = new Vector3(0, 0, -10);
        line.transform.position = new Vector3(0, (activeMissionData.targetHeight - 10) / 3f, 0);
        spawnPosY = 3.5f;
        heightCalculator.transform.position = new Vector2(heightCalculator.transform.position.x, -3.95f);
        score = 0;
        nextObjIndex = -1;
        usedRevive = false;
        heightCalculatorText.SetText("0");
        isMissionActive = true;
        gameState = GameState.ingame;
        waitingStart = false;
        physicMat.friction = 0.9f;
        // The shared material gets 0.3 friction only for slippery missions; all others get 0.9.
        if (activeMissionData.slippery) {
            physicMat.friction = 0.3f;
        }

        StartCoroutine(waitAndCreateObj(0.1f));
    }

    /// <summary>
    /// Ends the run and lets MissionScript record completion and open the next mission's popup.
    /// </summary>
    void missionSucceed() {
        GameAnalytics.NewDesignEvent("mission_succeed", activeMissionData.id);
        print("succeed");
        gameState = GameState.end;
        gamepanel.SetActive(false);
        waitCurrentObjectLocation = false;
        missionPanel.SetActive(true);
        MissionScript.instance.missionSucceed(activeMissionData);
    }

    /// <summary>
    /// Shows an ad, then ends the run and reopens the same mission's popup through MissionScript.
    /// </summary>
    void missionFailed() {
        AdManager.current.showAd();
        GameAnalytics.NewDesignEvent("mission_failed", activeMissionData.id);
        gameState = GameState.end;
        gamepanel.SetActive(false);
        waitCurrentObjectLocation = false;
        missionPanel.SetActive(true);
        MissionScript.instance.missionFailed(activeMissionData);
    }

    public void clickedMissions() {
        missionPanel.SetActive(true);
        lobbypanel.SetActive(false);
    }

    /// <summary>
    /// Clears the scene and resets the camera, line, spawn height and score like a restart, but
    /// without an ad or a zoom change.
    /// </summary>
    public void backToLobby() {
        missionPanel.SetActive(false);
        lobbypanel.SetActive(true);
        targetObjScript = null;
        targetObj = null;
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("object"))
            Destroy(go);

        foreach (GameObject gameObject in sprites) {
            gameObject.SetActive(false);
        }

        Camera.main.transform.position = new Vector3(0, 0, -10);
        line.transform.position = Vector3.zero;
        spawnPosY = 3.5f;
        heightCalculator.transform.position = new Vector2(heightCalculator.transform.position.x, -3.95f);
        score = 0;
        heightCalculatorText.SetText("0");
    }
}
