/*
 * Drives challenge mode through text commands and checks what the panels, the saved completed list
 * and the printed events show. The path runs from the missions list to a challenge popup and into
 * play, where the challenge sets the line, shape size, gravity and friction. It ends in a win, a
 * fall or a return to the lobby, and each test starts from a fresh scene and prefs file.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChallengeTests : SceneTest {
    MissionScript missions => scene.missions;

    /// <summary>
    /// Grid children count from zero, so challenge 4 is child 3, and its tick is a child object
    /// named tick.
    /// </summary>
    GameObject tick(int id) => missions.grid.GetChild(id - 1).Find("tick").gameObject;

    /// <summary>
    /// Drops a shape at x 0 up to 40 times, with 3 seconds to settle each time, and stops once the
    /// mission popup opens; callers treat that popup as the sign of a win.
    /// </summary>
    void Win() {
        for (int drop = 0; drop < 40 && !missions.missionPopup.activeSelf; drop++)
            Run("drop 0", "wait 3");
    }

    [Fact]
    public void MissionsListsNineChallengesWithTicksReadAtStart() {
        Run("missions");
        Assert.True(game.missionPanel.activeSelf);
        Assert.Equal(9, missions.grid.childCount);
        Assert.Equal("9", missions.grid.GetChild(8).GetComponent<MissionItem>().text.text);
        Assert.Equal("0/9", missions.progress.text);
        Run("back");
        Assert.True(game.lobbypanel.activeSelf);
        Assert.False(game.missionPanel.activeSelf);

        // As the asserts read it, the saved list wraps ids in underscores and its leading _0_
        // entry does not count, so this gives 1/9 with only challenge 4 ticked; Launch rebuilds
        // the scene so the list is read again at start.
        PlayerPrefs.SetString("completed", "_0__4_");
        Launch();
        Assert.Equal("1/9", missions.progress.text);
        Assert.True(tick(4).activeSelf);
        Assert.False(tick(1).activeSelf);
    }

    [Fact]
    public void ChallengePopupShowsItsNumberAndDescriptionUntilClosed() {
        Run("missions", "challenge 3");
        Assert.True(missions.missionPopup.activeSelf);
        Assert.Equal("Challenge 3", missions.header.text);
        Assert.Equal("Reach the height of 30. -Large shapes.", missions.mission.text);
        Run("close");
        Assert.False(missions.missionPopup.activeSelf);
    }

    [Theory]
    [InlineData(1, 24, 1f, 1f, 0.9f)]
    [InlineData(2, 12, 1 / 1.5f, 1f, 0.9f)]
    [InlineData(3, 30, 1.5f, 1f, 0.9f)]
    [InlineData(4, 28, 1f, 2f, 0.9f)]
    [InlineData(5, 20, 1f, 1f, 0.3f)]
    [InlineData(6, 28, 1f, 1 / 3f, 0.9f)]
    public void PlayingAChallengeSetsItsLineAndTwist(int id, int target, float size, float gravity, float friction) {
        Run("missions", "challenge " + id, "play", "wait 1");
        Assert.Contains("design event play_mission " + id, printed.ToString());
        Assert.True(game.gamepanel.activeSelf);
        // The line sits at (target - 10) / 3, the inverse of the free-play score 3 × height + 10:
        // target 24 gives 14 / 3 ≈ 4.667.
        Assert.Equal((target - 10) / 3f, game.line.transform.position.y, 3);
        ObjectScript made = shape;
        // The spawned shape keeps its prefab's name, which is how its unscaled prefab is found for
        // comparison.
        GameObject prefab = game.objects.Single(o => o.name == made.gameObject.name);
        Assert.Equal(size * prefab.transform.localScale.x, made.transform.localScale.x, 3);
        Assert.Equal(size * prefab.GetComponent<LineRenderer>().startWidth, made.lr.startWidth, 3);
        Run("drop 0");
        Assert.Equal(gravity, made.rb.gravityScale, 3);
        Assert.Equal(friction, game.physicMat.friction);
    }

    [Theory]
    [InlineData("back", "start")]
    [InlineData("challenge 1", "play")]
    public void FreePlayOrAnotherChallengePutsBackTheFrictionOfASlipperyChallenge(string open, string play) {
        // Challenge 9 is slippery, and a drop at x 5 falls off, so the challenge fails and its
        // popup returns; both exits from it, free play or another challenge, must restore 0.9.
        Run("missions", "challenge 9", "play", "wait 1", "drop 5");
        Until(() => missions.missionPopup.activeSelf);
        Assert.Equal(0.3f, game.physicMat.friction);
        Run("close", open, play, "wait 1");
        Assert.Equal(0.9f, game.physicMat.friction);
    }

    [Fact]
    public void ReachingTheTargetSavesTheWinAndOpensTheNextChallenge() {
        Run("missions", "challenge 2", "play", "wait 1");
        Win();
        Assert.Contains("design event mission_succeed 2", printed.ToString());
        Assert.Equal("_0__2_", PlayerPrefs.GetString("completed", ""));
        Assert.True(tick(2).activeSelf);
        Assert.Equal("1/9", missions.progress.text);
        Assert.Equal("Challenge 3", missions.header.text);
    }

    [Fact]
    public void AWinCountsOnceAndTheLastChallengeOpensNoPopup() {
        Run("missions", "challenge 9", "play", "wait 1");
        // A bare MissionData with id 9 is enough; a second call must not count or save the win
        // again, and with no challenge after 9 the popup stays shut.
        MissionData last = new MissionData { id = 9 };
        missions.missionSucceed(last);
        missions.missionSucceed(last);
        Assert.Equal("1/9", missions.progress.text);
        Assert.Equal("_0__9_", PlayerPrefs.GetString("completed", ""));
        Assert.False(missions.missionPopup.activeSelf);
    }

    [Fact]
    public void FallingOffInAChallengeReopensItsPopupAndBackResets() {
        Run("missions", "challenge 1", "play", "wait 1", "drop 0", "wait 3", "drop 5");
        Until(() => missions.missionPopup.activeSelf);
        // Line endings are normalised so the ad and the failure event must appear on consecutive
        // lines in this order on any platform.
        Assert.Contains("interstitial ad shown\ndesign event mission_failed 1", printed.ToString().ReplaceLineEndings("\n"));
        Assert.Equal("Challenge 1", missions.header.text);
        Assert.False(game.endpanel.activeSelf);
        Run("close", "back", "wait 0.1");
        Assert.True(game.lobbypanel.activeSelf);
        Assert.Empty(objects);
        Assert.Equal("0", game.heightCalculatorText.text);
        Assert.Equal(0, game.line.transform.position.y);
        Assert.Equal(0, Camera.main.transform.position.y);
    }

    [Fact]
    public void OnlyTheGenuineBuildPlays() {
        // The identifier changes after the new Scene is built, so the test needs the check made
        // when frames run and not only at construction.
        Assert.True(scene.scripts);
        Assert.True(scene.Frames(1));

        scene = new Scene();
        Application.identifier = "com.example.copy";
        Assert.False(scene.Frames(1));
        Assert.False(scene.scripts);
        Assert.False(PlayerLoop.Frame());
    }
}
