/*
 * Builds the game's scene by hand from empty GameObjects, fills in every field that GameManager,
 * MissionScript and the other scripts read, and then drives it one PlayerLoop frame at a time. Run
 * parses a typed command and checks that the button it stands for is on screen. It then calls the
 * matching handler, or feeds touches through Input, runs one more frame and returns Show's text.
 * Show reads the panels' active flags, their text components, the camera and the tagged objects
 * back into a two-line summary. The constructor must come first, because PlayerLoop.NewScene
 * clears the objects, coroutines and tweens of any earlier scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using TMPro;

/// <summary>
/// Does the host's part: builds the game's one scene with blank art, runs its frames and turns
/// typed commands into the touches and button presses a player would make.
/// </summary>
public class Scene {
    /// <summary>
    /// The build's identifier, as the player settings give it.
    /// </summary>
    public const string Identifier = "com.example.towerstack";

    /// <summary>
    /// Set once in the constructor and read by Run and Show to reach the panels and handlers.
    /// </summary>
    public readonly GameObject scripts;
    public readonly GameManager game;
    public readonly MissionScript missions;

    /// <summary>
    /// AddComponent runs Awake and OnEnable at once on an active object in the scene, so
    /// GameManager and MissionScript wake before the fields below are set. Start waits for the
    /// first frame, by which time it sees them all.
    /// </summary>
    public Scene() {
        PlayerLoop.NewScene();
        Application.identifier = Identifier;
        // The MainCamera tag is how Camera.main finds this camera. At size 5.5 the 1920-pixel
        // screen spans 11 world units, about 174.5 pixels a unit.
        GameObject camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 5.5f;
        // The collider's default size of 1 times a y scale of 1 gives half-height 0.5, so the
        // ground's top face lies at -4.45 + 0.5 = -3.95.
        Body("ground", RigidbodyType2D.Static, new Vector3(4, 1, 1), false).transform.position = new Vector3(0, -4.45f, 0);

        scripts = Make("scripts");
        game = scripts.AddComponent<GameManager>();
        missions = scripts.AddComponent<MissionScript>();
        scripts.AddComponent<AdManager>();
        SecurityManager security = Make("security").AddComponent<SecurityManager>();
        security.scriptsGameObject = scripts;
        security.appIdentifier = Identifier;

        game.physicMat = new PhysicsMaterial2D { friction = 0.9f };
        game.line = Make("line");
        game.heightCalculator = Make("height marker");
        // Placed at y -3.95, level with the ground's top face.
        game.heightCalculator.transform.position = new Vector3(2.5f, -3.95f, 0);
        game.heightCalculatorText = Text<TextMeshPro>("height", game.heightCalculator);
        game.heightCalculatorText.SetText("0");
        // Starts at scale zero, and Show reports the praise only while its x scale is above zero,
        // so growing it is what makes it appear.
        game.perfectText = Text<TextMeshPro>("praise", null);
        game.perfectText.transform.localScale = Vector3.zero;

        game.lobbypanel = Make("lobby");
        // The game panel, the end panel and the revive button start inactive, and Run refuses any
        // button whose object is not active in the hierarchy.
        game.gamepanel = Make("game panel", null, false);
        game.nextSprite = Make("next", game.gamepanel);
        game.endpanel = Make("end panel", null, false);
        game.scoreText = Text<TextMeshProUGUI>("score", game.endpanel);
        game.highScoreText = Text<TextMeshProUGUI>("best", game.endpanel);
        game.reviveButton = Make("revive", game.endpanel, false);
        // The countdown's GameObject is stored here rather than its text component, so Show has to
        // get the TMP_Text back from it.
        game.reviveButton.AddComponent<ReviveButtonScript>().text = Text<TextMeshProUGUI>("countdown", game.reviveButton).gameObject;

        game.objects = new List<GameObject>();
        game.sprites = new List<GameObject>();
        // Width and height become the prefab's scale, and each shape also gets a same-named
        // inactive child under nextSprite. The two lists stay in the same order, and Show names
        // the first active child as the next shape.
        foreach ((string name, float width, float height) in new[] { ("square", 1f, 1f), ("brick", 2f, 0.6f), ("pillar", 0.6f, 1.4f) }) {
            GameObject shape = Body(name, RigidbodyType2D.Kinematic, new Vector3(width, height, 1), true);
            shape.AddComponent<SpriteRenderer>();
            shape.AddComponent<LineRenderer>().startWidth = width;
            shape.AddComponent<ObjectScript>();
            // A local y of 0.5 is scaled by the parent's height, so the point sits on the top
            // face: 0.3 above the centre for the brick and 0.7 for the pillar.
            Make("toppoint", shape).transform.localPosition = new Vector3(0, 0.5f, 0);
            game.objects.Add(shape);
            game.sprites.Add(Make(name, game.nextSprite, false));
        }
        game.rainbow = Body("rainbow", RigidbodyType2D.Dynamic, new Vector3(1.5f, 0.5f, 1), true);
        game.rainbow.AddComponent<RainbowScript>();

        game.missionPanel = Make("missions", null, false);
        missions.grid = Make("grid", game.missionPanel).transform;
        missions.progress = Text<TextMeshProUGUI>("progress", game.missionPanel);
        missions.missionPopup = Make("popup", game.missionPanel, false);
        missions.header = Text<TextMeshProUGUI>("header", missions.missionPopup);
        missions.mission = Text<TextMeshProUGUI>("description", missions.missionPopup);
        // A prefab is out of the scene: it gets no messages and is not found by tag. Instantiate
        // copies it with its number and tick children, pointing the copied MissionItem at the
        // copy's own children.
        missions.missionPrefab = new GameObject("mission item", true);
        MissionItem item = missions.missionPrefab.AddComponent<MissionItem>();
        item.text = Text<TextMeshProUGUI>("number", missions.missionPrefab);
        item.tick = Make("tick", missions.missionPrefab, false);
    }

    /// <summary>
    /// SetParent keeps the world position, so a new child stays at the world origin until something
    /// moves it.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true) {
        GameObject made = new GameObject(name);
        made.transform.SetParent(parent?.transform);
        made.SetActive(active);
        return made;
    }

    static T Text<T>(string name, GameObject parent) where T : TMP_Text, new() {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// A box of the given size; shapes and the rainbow are prefabs tagged "object".
    /// </summary>
    static GameObject Body(string name, RigidbodyType2D type, Vector3 size, bool prefab) {
        // Only prefabs are tagged "object", and prefabs are out of the scene, so Show counts only
        // the copies made from them.
        GameObject body = new GameObject(name, prefab);
        if (prefab)
            body.tag = "object";
        body.transform.localScale = size;
        body.AddComponent<Rigidbody2D>().bodyType = type;
        // The collider keeps size 1×1, so the physics half-extents come from the scale alone.
        body.AddComponent<BoxCollider2D>();
        return body;
    }

    /// <summary>
    /// Returns false once the game has quit.
    /// </summary>
    public bool Frames(int count) {
        // Stops at the first frame that finds the game has quit. A count of zero or less runs no
        // frame and just reports whether the game is still running.
        for (int i = 0; i < count; i++)
            if (!PlayerLoop.Frame())
                return false;
        return PlayerLoop.running;
    }

    /// <summary>
    /// Presses at the screen centre, drags x world units sideways and releases, over three frames.
    /// </summary>
    void Drop(float x) {
        // Input treats touching without having touched last frame as a press and the reverse as a
        // release. So frame one presses, frame two moves by x×174.5 pixels at size 5.5, and frame
        // three releases.
        Transform camera = Camera.main.transform;
        Input.mousePosition = Camera.main.WorldToScreenPoint(camera.position);
        Input.touching = true;
        Frames(1);
        Input.mousePosition = Camera.main.WorldToScreenPoint(camera.position + new Vector3(x, 0, 0));
        Frames(1);
        Input.touching = false;
        Frames(1);
    }

    /// <summary>
    /// Carries out one typed command (a button press is taken within a frame) and returns what the
    /// screen shows after it, or why it can't.
    /// </summary>
    public string Run(string command) {
        // An empty or all-space command gives no words and therefore an empty verb.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.FirstOrDefault() ?? "";
        float number = 0;
        // The inequality requires a parsable number exactly when the verb takes one. "drop" alone
        // fails, "start 3" fails, and "foo 3" also gets this message rather than the
        // unknown-command one. Challenge also needs a whole number from 1 to 9, so 2.5 fails.
        if ((verb is "wait" or "drop" or "challenge") != (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                || verb == "wait" && number < 0 || verb == "challenge" && (number < 1 || number > 9 || number % 1 != 0))
            return $"'{command}': wait S, drop X and challenge 1 to 9 take a number, the rest none";
        (GameObject shownOn, Action press) = verb switch {
            "start" => (game.lobbypanel, game.startGame),
            "missions" => (game.lobbypanel, game.clickedMissions),
            "back" => (game.missionPanel, game.backToLobby),
            "revive" => (game.reviveButton, game.clickedRevive),
            "restart" => (game.endpanel, game.clickedRestart),
            "challenge" => (game.missionPanel, missions.grid.GetChild((int)number - 1).GetComponent<MissionItem>().clickedMission),
            "play" => (missions.missionPopup, missions.playMission),
            "close" => (missions.missionPopup, missions.closeMissionPopup),
            "wait" => (null, () => Frames((int)MathF.Round(number / Time.deltaTime) - 1)),
            "drop" => (null, () => Drop(number)),
            _ => ((GameObject)null, (Action)null)
        };
        // Only the default arm of the switch gives a null action, so this catches any verb not
        // listed.
        if (press == null)
            return $"unknown command '{verb}': start, missions, back, revive, restart, challenge N, play, close, drop X, wait S";
        // Wait and drop have no button and skip this check. A button inside an inactive panel
        // counts as off screen.
        if (shownOn && !shownOn.activeInHierarchy)
            return $"the '{verb}' button isn't on the screen";
        // The Frames(1) after the action counts toward the total. So "wait 1" asks for round(1 /
        // 0.02) − 1 = 49 frames and runs 50, which is one second, "wait 0" runs just one, and a
        // drop takes four.
        press();
        Frames(1);
        return Show();
    }

    /// <summary>
    /// What the screen shows: the panels up with their texts, then the world.
    /// </summary>
    public string Show() {
        // Panels are root objects, so activeSelf is enough for them. The popup is checked with
        // activeInHierarchy because its parent panel may be off.
        List<string> screen = new List<string>();
        if (game.lobbypanel.activeSelf)
            screen.Add("lobby");
        if (game.gamepanel.activeSelf)
            screen.Add("game, next shape " + game.sprites.FirstOrDefault(s => s.activeSelf)?.name);
        if (game.endpanel.activeSelf)
            screen.Add($"end: score {game.scoreText.text}, best {game.highScoreText.text}"
                + (game.reviveButton.activeSelf ? ", revive " + game.reviveButton.GetComponent<ReviveButtonScript>().text.GetComponent<TMP_Text>().text : ""));
        if (game.missionPanel.activeSelf)
            screen.Add($"challenges {missions.progress.text}, ticked " + string.Join(" ", Enumerable.Range(1, missions.grid.childCount)
                .Where(id => missions.grid.GetChild(id - 1).Find("tick").gameObject.activeSelf)));
        if (missions.missionPopup.activeInHierarchy)
            screen.Add($"popup \"{missions.header.text}: {missions.mission.text}\"");
        // Anything scaled above zero on x counts as showing.
        if (game.perfectText.transform.localScale.x > 0)
            screen.Add($"praise \"{game.perfectText.text}\"");
        Camera camera = Camera.main;
        // Only copies that are in the scene and active are found, since the prefabs are excluded.
        // The count therefore covers placed shapes and rainbows but not the untagged ground.
        GameObject[] objects = GameObject.FindGameObjectsWithTag("object");
        // The objects come in creation order, so this is the newest copy that carries an
        // ObjectScript. Rainbows do not carry one and are skipped.
        Transform shape = objects.LastOrDefault(o => o.GetComponent<ObjectScript>())?.transform;
        // The shape part is left out when no shape exists, for example "objects 0" straight after
        // the lobby appears.
        return string.Join(" | ", screen) + $"\n  height {game.heightCalculatorText.text} (marker {game.heightCalculator.transform.position.y:0.00}), "
            + $"line {game.line.transform.position.y:0.00}, camera {camera.transform.position.y:0.00} size {camera.orthographicSize:0.00}, "
            + $"objects {objects.Length}" + (shape ? $", shape at {shape.position.x:0.00} {shape.position.y:0.00}" : "");
    }
}
