/*
 * Plays free mode through text commands and fake touch input. A run goes from the lobby to a
 * hanging shape, then to dragging and dropping, freezing and scoring, and on to the end panel,
 * revive and restart. Scores are checked against the top point of landed shapes, and the best
 * score is checked in the prefs file across a relaunch.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FreePlayTests : SceneTest {
    [Fact]
    public void StartShowsTheGameAfterHalfASecondWithOneHangingShape() {
        // The second start must not restart the wait: at 0.4 s the lobby still shows, and by 1.4 s
        // one shape hangs at y 3.5 with one sprite on.
        Run("start", "start", "wait 0.4");
        Assert.True(game.lobbypanel.activeSelf);
        Run("wait 1");
        Assert.True(game.gamepanel.activeSelf);
        Assert.False(game.lobbypanel.activeSelf);
        Assert.Equal(3.5f, Assert.Single(objects).transform.position.y);
        Assert.Single(game.sprites, s => s.activeSelf);
    }

    [Fact]
    public void DraggingMovesOnlySidewaysByTheFingersChangeAndReleaseDrops() {
        Run("start", "wait 1");
        ObjectScript held = shape;
        Input.mousePosition = new Vector3(300, 900, 0);
        Input.touching = true;
        scene.Frames(1);
        // The finger moves 0.5 × Screen.height / 11 pixels right and 500 down, and the shape must
        // move 0.5 units right and stay at 3.5. Sideways drag therefore maps Screen.height / 11
        // pixels to one unit.
        Input.mousePosition = new Vector3(300 + 0.5f * Screen.height / 11f, 400, 0);
        scene.Frames(1);
        Assert.True(held.lr.enabled);
        Assert.Equal(0.5f, held.transform.position.x, 3);
        Assert.Equal(3.5f, held.transform.position.y);
        // Release turns off the guide line and makes the shape dynamic, so within 10 frames it
        // falls below 3.4.
        Input.touching = false;
        scene.Frames(10);
        Assert.False(held.lr.enabled);
        Assert.Equal(RigidbodyType2D.Dynamic, held.rb.bodyType);
        Assert.True(held.transform.position.y < 3.4f);
    }

    [Fact]
    public void ShapeStillForOverSevenTenthsOfASecondFreezesAndScores() {
        Run("start", "wait 1", "drop 0", "wait 3", "drop 0");
        ObjectScript second = shape;
        // Once the second shape has stopped, it must stay dynamic for 33 more frames and turn
        // static within 3 after that.
        Until(() => second.transform.position.y < 3 && second.getSpeedMagnitude() == 0);
        scene.Frames(33);
        Assert.Equal(RigidbodyType2D.Dynamic, second.rb.bodyType);
        scene.Frames(3);
        Assert.Equal(RigidbodyType2D.Static, second.rb.bodyType);
        // The score is the whole part of 3 × top + 10: a top at 1.25 gives (int)3.75 + 10 = 13.
        Assert.Equal(((int)(3 * top(second)) + 10).ToString(), game.heightCalculatorText.text);
        Run("wait 1");
        Assert.Equal(top(second), game.heightCalculator.transform.position.y, 3);
        Assert.NotSame(second, shape);
        Assert.Equal(3.5f, shape.transform.position.y);
    }

    [Fact]
    public void HeightOnlyRisesAndCameraAndSpawnRiseNearTheTop() {
        Run("start", "wait 1");
        // Drops until the camera first moves; the spawn point must rise with it, 3.5 + 1.35 =
        // 4.85. A later drop at x 1.8 must leave the height text unchanged.
        for (int drop = 0; drop < 10 && Camera.main.transform.position.y == 0; drop++)
            Run("drop 0", "wait 3");
        Assert.Equal(1.35f, Camera.main.transform.position.y, 3);
        Assert.Equal(4.85f, shape.transform.position.y, 3);
        string height = game.heightCalculatorText.text;
        Run("drop 1.8", "wait 3");
        Assert.Equal(height, game.heightCalculatorText.text);
    }

    [Fact]
    public void TopReachingTheLinePraisesMovesTheLineAndDropsARainbow() {
        Run("start", "wait 1");
        ObjectScript landed = null;
        // Each drop waits for its shape to freeze, so the loop stops on the shape whose top first
        // moves the line.
        for (int drop = 0; drop < 10 && game.line.transform.position.y == 0; drop++) {
            landed = shape;
            Run("drop 0");
            Until(() => landed.rb.bodyType == RigidbodyType2D.Static);
        }
        Assert.Contains(game.perfectText.text, new[] { "Wow!", "Amazing!", "Perfect!", "Great!", "Nice!", "Good!", "Superb!" });
        // For at least 0.9 s no new shape comes while the praise shows, and by 1.1 s one has come
        // and the line has risen 4 to 7 units.
        Assert.Same(landed, shape);
        Run("wait 0.9");
        Assert.Same(landed, shape);
        Assert.True(game.perfectText.transform.localScale.x > 0);
        Run("wait 0.2");
        Assert.NotSame(landed, shape);
        Assert.InRange(game.line.transform.position.y, 4, 7);
        Run("wait 2");
        // The rainbow must be static, 0.25 above the landed top, and the praise is scaled back to
        // 0.
        GameObject rainbow = objects.Single(o => o.GetComponent<RainbowScript>());
        Assert.Equal(RigidbodyType2D.Static, rainbow.GetComponent<Rigidbody2D>().bodyType);
        Assert.Equal(top(landed), rainbow.transform.position.y - 0.25f, 3);
        Assert.Equal(0, game.perfectText.transform.localScale.x);
    }

    [Fact]
    public void FallingOffEndsTheRunAndKeepsTheBestAcrossLaunches() {
        Run("start", "wait 1", "drop 0", "wait 3", "drop 0", "wait 3", "drop 5");
        Until(() => game.endpanel.activeSelf);
        string score = game.heightCalculatorText.text;
        Assert.False(game.gamepanel.activeSelf);
        Assert.Equal(score, game.scoreText.text);
        Assert.Equal(score, game.highScoreText.text);
        // The countdown runs from 5 to 0 over 5.5 s with revive still up, and the button is gone
        // about a second later.
        TMPro.TMP_Text countdown = game.reviveButton.transform.Find("countdown").GetComponent<TMPro.TMP_Text>();
        Assert.Equal("5", countdown.text);
        Run("wait 5.5");
        Assert.Equal("0", countdown.text);
        Assert.True(game.reviveButton.activeInHierarchy);
        Run("wait 1.1");
        Assert.False(game.reviveButton.activeSelf);

        // A relaunch reads the same prefs file, so a run scoring 0 keeps the earlier best.
        Launch();
        Run("start", "wait 1", "drop 5");
        Until(() => game.endpanel.activeSelf);
        Assert.Equal("0", game.scoreText.text);
        Assert.Equal(score, game.highScoreText.text);
        Assert.Contains("best=" + score, File.ReadAllText(PlayerPrefs.file));
    }

    [Fact]
    public void ReviveGoesOnWithTowerAndScoreOnlyOnceARun() {
        Run("start", "wait 1", "drop 0", "wait 3", "drop 5");
        Until(() => game.endpanel.activeSelf);
        string height = game.heightCalculatorText.text;
        Run("revive", "wait 1");
        Assert.Contains("rewarded ad watched", printed.ToString());
        Assert.True(game.gamepanel.activeSelf);
        Assert.Equal(height, game.heightCalculatorText.text);
        // Revive keeps the tower. A second fall in the run hides revive, and a second later the
        // camera has zoomed out to size 10.
        Assert.Equal(3, objects.Length);
        Assert.Equal(3.5f, shape.transform.position.y);
        Run("drop 5");
        Until(() => game.endpanel.activeSelf);
        Assert.False(game.reviveButton.activeSelf);
        Run("wait 1.1");
        Assert.Equal(10, Camera.main.orthographicSize);
    }

    [Fact]
    public void RestartShowsAdAndResetsTheRunInTheLobby() {
        Run("start", "wait 1", "drop 0", "wait 3", "drop 5");
        Until(() => game.endpanel.activeSelf);
        Run("revive", "wait 1", "drop 5");
        Until(() => game.endpanel.activeSelf);
        Run("wait 1", "restart", "wait 1");
        // Restart clears the tower and resets the text, marker, line and camera. Revive shows
        // again afterwards, so its once-per-run limit resets.
        Assert.Contains("interstitial ad shown", printed.ToString());
        Assert.True(game.lobbypanel.activeSelf);
        Assert.Empty(objects);
        Assert.Equal("0", game.heightCalculatorText.text);
        Assert.Equal(-3.95f, game.heightCalculator.transform.position.y);
        Assert.Equal(0, game.line.transform.position.y);
        Assert.Equal(0, Camera.main.transform.position.y);
        Assert.Equal(5.5f, Camera.main.orthographicSize);
        Run("start", "wait 1", "drop 5");
        Until(() => game.endpanel.activeSelf);
        Assert.True(game.reviveButton.activeSelf);
    }

    [Fact]
    public void ShapesShareAColourWithTheirGuideWeighAlotAndSettleWhereTheyLand() {
        Run("start", "wait 1");
        ObjectScript falling = shape;
        Color colour = falling.GetComponent<SpriteRenderer>().material.color;
        Assert.Equal(colour, falling.lr.material.color);
        // One channel at 1 and one at 0 means full saturation and brightness.
        Assert.Equal(1, new[] { colour.r, colour.g, colour.b }.Max(), 3);
        Assert.Equal(0, new[] { colour.r, colour.g, colour.b }.Min(), 3);
        Assert.Equal(1000, falling.rb.mass);
        // An upward velocity given to the held shape is cancelled within one frame.
        falling.rb.velocity = new Vector2(0, 3);
        scene.Frames(1);
        Assert.Equal(0, falling.rb.velocity.y);
        Run("drop 0", "wait 0.5");
        falling.rb.angularVelocity = 4;
        Run("wait 2");
        Assert.Equal(0, falling.getAngularSpeed());
        Assert.True(falling.stayedStable());
        // Stability tolerates a 0.004 shift but not a total of 0.024.
        falling.transform.position += new Vector3(0.004f, 0, 0);
        Assert.True(falling.stayedStable());
        falling.transform.position += new Vector3(0.02f, 0, 0);
        Assert.False(falling.stayedStable());
    }
}
