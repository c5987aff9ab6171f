/*
 * Drives the scripts through Program.Play just as the console host does and checks them with
 * xUnit. Each test calls Build for a scene, plays input lines, then reads the player's rigidbody,
 * joint and rope or the GameManager's fields. Expected numbers follow from the host's fixed 1/60 s
 * frame, its floor and booster geometry and the values Build sets, such as jump speed 8 and
 * grapple reach 10.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Program;

// Input, Time and SceneManager are static, so the tests stay in one class and run one after another.
public class JobTests
{
    /// <summary>
    /// This is the velocity y lost to gravity in one frame: 9.81 times 1/60, about 0.1635.
    /// </summary>
    const float Fall = 9.81f / 60;
    /// <summary>
    /// These properties look the player up on each use, since any Build, including a scene load,
    /// replaces it.
    /// </summary>
    static Rigidbody2D rb => player.GetComponent<Rigidbody2D>();
    static DistanceJoint2D joint => player.GetComponent<DistanceJoint2D>();
    static LineRenderer rope => player.GetComponent<LineRenderer>();

    /// <summary>
    /// xUnit builds an instance per test, so this clears the keys and cursor left over from the
    /// previous test.
    /// </summary>
    public JobTests() {
        Input.BeginFrame(new KeyCode[0]);
        Input.mousePosition = default;
    }

    static void Play(params string[] lines) {
        foreach (string line in lines) {
            Program.Play(line);
        }
    }

    /// <summary>
    /// Each step plays one frame, so this stops on the first frame at or past x and may overshoot
    /// it.
    /// </summary>
    static void RunTo(float x) {
        while (rb.position.x < x) {
            Play("D");
        }
    }

    // The camera follows the player: 60 pixels a unit from the screen's middle.
    static string MouseAt(float x, float y) => FormattableString.Invariant($"mouse={400 + (x - rb.position.x) * 60},{300 + (y - rb.position.y) * 60}");

    // Releases the grapple in the air with no key held: the boost adds velocity x grappleBoost (1.5),
    // and the momentum is kept.
    static void Release(bool boosted) {
        // The release frame also adds one frame of gravity. For example, a velocity of (6, 2)
        // boosted becomes (15, 5), less Fall, giving y 4.8365.
        Vector2 v = rb.velocity * (boosted ? 2.5f : 1) - new Vector2(0, Fall);
        Play("");
        Assert.Equal(0, Vector2.Distance(v, rb.velocity), 3);
        Assert.False(joint.enabled || rope.enabled);
    }

    [Fact]
    public void StartPutsPlayerAtSpawnWithRopeAndPanelsOff() {
        Time.timeScale = 0;
        // timeScale is set to 0 first to show that Start puts it back to 1.
        Build(0);
        Assert.Equal(new Vector2(0, 0), rb.position);
        Assert.False(joint.enabled || rope.enabled || manager.gameOverPanel.activeSelf || manager.gameMenuPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RunRampsUpToMaxSpeedAndLettingGoResetsIt() {
        Build(0);
        Play("D");
        Assert.Equal(4 + 5 / 60f, rb.velocity.x, 4);
        Play("100 D");
        float top = rb.velocity.x;
        Play("D");
        Assert.InRange(rb.velocity.x, 10, top);
        Play("");
        Assert.Equal(4, player.GetComponent<PlayerController>().acceleration);
        Play("A");
        Assert.True(rb.velocity.x < 0);
    }

    [Theory]
    [InlineData(0, "Space")]
    [InlineData(1, "W")]
    public void JumpOnlyWhenGrounded(int scene, string key) {
        Build(scene);
        Play(key);
        // A jump from the ground gives 8 less one frame of gravity, and pressing again in the air
        // only adds two more frames of gravity. After 120 idle frames the player has landed and
        // can jump again.
        Assert.Equal(8 - Fall, rb.velocity.y, 4);
        Play("", key);
        Assert.Equal(8 - 3 * Fall, rb.velocity.y, 4);
        Play("120", key);
        Assert.Equal(8 - Fall, rb.velocity.y, 4);
    }

    [Fact]
    public void FirePointAxisFacesTheCursor() {
        Build(0);
        // 60 pixels left of and above the screen centre is one unit left of and above the player
        // at (0, 0), and atan2(1, -1) is 135 degrees.
        Play("mouse=340,360");
        Assert.Equal(135, player.transform.Find("FirePointAxis").eulerAngles.z, 3);
    }

    [Fact]
    public void MouseGrappleNeedsCursorNearAPointInReach() {
        Build(0);
        // From the spawn, the point at (15, 4) is more than 15 units away, beyond reach 10, so
        // nothing attaches.
        Play("Space", MouseAt(15, 4) + " Mouse0");
        Release(false);
        Play("120", "90 D", "");
        // A cursor at the screen centre lies on the player, more than 2 units from any point, so
        // no grapple starts.
        Play(MouseAt(15, 4), "mouse=400,300 Mouse0");
        Assert.False(joint.enabled);
        Play("", MouseAt(15, 4) + " Mouse0");
        Assert.True(joint.enabled && rope.enabled);
        Assert.Equal(new Vector2(15, 4), joint.connectedAnchor);
        Assert.Equal(new Vector3(15, 4, 0), rope.GetPosition(0));
        Play("30 Mouse0 Space D");
        Vector3 at = player.transform.position;
        // The rope end holds the previous frame's position, since Update runs before Physics moves
        // the player.
        Play("Mouse0 D");
        Assert.Equal(at, rope.GetPosition(1));
        Release(true);
    }

    [Fact]
    public void GrappleKeyNeedsAPointInReach() {
        Build(1);
        Play("90 D", "70 A", "", "W", "E");
        Release(false);
        Play("120", "90 D", "", "E");
        Assert.True(joint.enabled && rope.enabled);
        Assert.Equal(new Vector2(15, 4), joint.connectedAnchor);
        Play("30 E W D");
        Release(true);
    }

    [Theory]
    [InlineData("Player", true)]
    [InlineData("Untagged", false)]
    public void BoosterPushesOnlyThePlayer(string tag, bool pushed) {
        Build(0);
        player.tag = tag;
        // RunTo stops on the frame the player enters the booster's box at x 20. Its trigger runs
        // after the floor clamp, so the push stays in the velocity; 0.02 is fixedDeltaTime from
        // AddForce in Force mode.
        RunTo(20);
        float a = player.GetComponent<PlayerController>().acceleration;
        Assert.Equal(pushed ? new Vector2(a + (1 + 2 * a) / 50, 0.02f) : new Vector2(a, 0), rb.velocity);
    }

    [Fact]
    public void TimerRunsFromStartFlagToFinish() {
        Build(0);
        RunTo(4.9f);
        Assert.Equal("", manager.timerTxt.text);
        RunTo(6);
        float timer = manager.timer;
        Assert.Matches(@"^\d+s : \d* ms$", manager.timerTxt.text);
        RunTo(40);
        Assert.True(manager.timer > timer && !manager.isEnded);
        Play("10");
        string text = manager.timerTxt.text;
        Assert.True(manager.isEnded);
        Assert.Equal(manager.finalTime, manager.timer);
        Play("10");
        Assert.Equal(manager.finalTime, manager.timer);
        Assert.Equal(text, manager.timerTxt.text);
    }

    [Fact]
    public void FallingBelowYDeathShowsGameOver() {
        Build(0);
        // Once past x 50 the floor no longer catches the player, who falls below yDeath -10 within
        // the next 100 frames.
        RunTo(50);
        Assert.False(manager.gameOverPanel.activeSelf);
        Play("100");
        Assert.True(manager.gameOverPanel.activeSelf);
    }

    [Fact]
    public void GameMenuFreezesTimeUntilResume() {
        Build(0);
        RunTo(6);
        // With timeScale at 0, deltaTime is 0, so neither gravity nor running moves the player.
        Play("GameMenu D");
        float timer = manager.timer, x = rb.position.x;
        Play("30 D");
        Assert.True(manager.gameMenuPanel.activeSelf);
        Assert.Equal((0, timer, x), (Time.timeScale, manager.timer, rb.position.x));
        Play("ResumeGame D");
        Assert.False(manager.gameMenuPanel.activeSelf);
        Assert.True(Time.timeScale == 1 && manager.timer > timer && rb.position.x > x);
    }

    [Fact]
    public void RestartGameGivesAFreshScene() {
        Build(0);
        RunTo(6);
        Play("GameMenu", "RestartGame");
        Assert.Equal(new Vector2(0, 0), rb.position);
        Assert.Equal(("", false, 1), (manager.timerTxt.text, manager.gameMenuPanel.activeSelf, Time.timeScale));
    }

    [Fact]
    public void LoadLevelLoadsOnlyScenesInTheBuildSettings() {
        Build(0);
        GameObject before = player;
        // An unknown name only logs and leaves requestedIndex at -1, so no rebuild happens and the
        // same player object stays.
        Play("LoadLevel=Nowhere");
        Assert.Same(before, player);
        Play("LoadLevel=RangeLevel");
        Assert.Equal("RangeLevel", SceneManager.GetActiveScene().name);
        Assert.NotNull(player.GetComponent<PlayerControllerRangeMode>());
    }

    [Fact]
    public void GizmosDrawDeathLineAndGrappleRanges() {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Build(0);
        Play("gizmos");
        Build(1);
        Play("gizmos");
        Console.SetOut(console);
        // The spheres sit at the spawn (0, 0) and the line lies at yDeath -10. Only scene 0, which
        // sets grappleAssistDistance 2, prints the radius 2 sphere.
        string sphere = "Gizmo wire sphere at (0.00, 0.00, 0.00), radius ", line = "Gizmo line from (-1000.00, -10.00, 0.00) to (1000.00, -10.00, 0.00)";
        Assert.Equal(new[] { sphere + 11, sphere + 2, line, sphere + 11, line }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
}
