// Does the engine's part for the scripts in src/: lays out the two scenes in code as the editor
// would, plays the frames that each line of standard input describes and prints the state after it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cinemachine;
using TMPro;

/// <summary>
/// Only objects created through New are listed here, so only they receive SendToAll messages such
/// as Start and Update.
/// </summary>
public static class Program
{
    static List<GameObject> objects = new List<GameObject>();
    public static GameObject player;
    public static GameManager manager;
    static Camera camera;
    static booster boosterPad;
    /// <summary>
    /// These hold the contact state after the previous Physics call, and enter messages fire only
    /// when it turns from false to true. Build resets both so that a new scene's first contact
    /// still fires.
    /// </summary>
    static bool touchingFloor, inBooster;

    /// <summary>
    /// Index 0 is MouseLevel and 1 is RangeLevel; Build's buildIndex, GetActiveScene and LoadScene
    /// by name all index this array.
    /// </summary>
    static Program() {
        SceneManager.scenesInBuild = new[] { "MouseLevel", "RangeLevel" };
    }

    static void Main() {
        Build(0);
        string line;
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine(Play(line));
        }
    }

    static GameObject New(string name, float x = 0, float y = 0) {
        GameObject o = new GameObject(name);
        o.transform.position = new Vector3(x, y, 0);
        objects.Add(o);
        return o;
    }

    /// <summary>Drops the old scene's objects, lays out scene buildIndex and sends Start to each object.</summary>
    public static void Build(int buildIndex) {
        objects.Clear();
        SceneManager.activeIndex = buildIndex;
        // Without clearing the request that led here, Play would rebuild the scene again on every
        // later frame.
        SceneManager.requestedIndex = -1;
        touchingFloor = inBooster = false;
        camera = New("Main Camera").AddComponent<Camera>();
        GameObject spawnPoint = New("SpawnPoint");
        List<GameObject> flags = new List<GameObject> { New("StartFlag", 5), New("FinishFlag", 40) };
        List<GameObject> grapplePoints = new List<GameObject> { New("GrapplePoint", 15, 4), New("GrapplePoint", 30, 4) };
        boosterPad = New("Booster", 21).AddComponent<booster>();
        boosterPad.boosterSpeed = 2;

        player = New("Player", 0, 1);
        player.tag = "Player";
        // State finds FirePointAxis with transform.Find, which searches direct children only, so
        // it must stay directly under the player.
        GameObject axis = New("FirePointAxis"), firePoint = New("FirePoint");
        axis.transform.SetParent(player.transform);
        firePoint.transform.SetParent(axis.transform);
        LineRenderer lineRenderer = player.AddComponent<LineRenderer>();
        lineRenderer.enabled = false;
        player.AddComponent<Collider2D>();
        // Both controller types take the same field names, so one set of assignments goes through
        // dynamic, and a field that one of them lacks fails only at run time. The cast to object
        // gives the conditional a type.
        dynamic controller = buildIndex == 0 ? player.AddComponent<PlayerController>() : (object)player.AddComponent<PlayerControllerRangeMode>();
        controller.maxSpeed = 10;
        controller.acceleration = 4;
        controller.accelerationSpeed = 5;
        controller.defaultAcceleration = 4;
        controller.grappleDistance = 10;
        controller.jumpSpeed = 8;
        controller.grappleBoost = 1.5f;
        controller.mainCamera = camera;
        controller.rb = player.AddComponent<Rigidbody2D>();
        controller.firePoint = firePoint.transform;
        controller.spawnPoint = spawnPoint.transform;
        controller.lineRenderer = lineRenderer;
        controller.distanceJoint = player.AddComponent<DistanceJoint2D>();
        controller.grapplePoints = grapplePoints;
        if (buildIndex == 0) {
            controller.grappleAssistDistance = 2;
            controller.grappleAssistVisual = New("GrappleAssistVisual");
        }
        else {
            controller.grappleKey = KeyCode.E;
        }

        manager = New("GameManager").AddComponent<GameManager>();
        manager.player = player;
        manager.flags = flags;
        manager.timerTxt = New("Timer").AddComponent<TMP_Text>();
        manager.yDeath = -10;
        manager.gameOverPanel = New("GameOverPanel");
        manager.gameMenuPanel = New("GameMenuPanel");
        manager.CMcam = New("CM vcam").AddComponent<CinemachineVirtualCamera>();
        New("LevelManager").AddComponent<LevelManager>();
        SendToAll("Start");
    }

    static void SendToAll(string methodName, object value = null) {
        foreach (GameObject o in objects.ToList()) {
            o.SendMessage(methodName, value);
        }
    }

    /// <summary>Plays one input line (see README) and returns the state after it.</summary>
    public static string Play(string line) {
        // A leading integer is the frame count, so "120 D" holds D for 120 frames; an empty line
        // plays one idle frame.
        List<string> words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        int frames = 1;
        if (words.Count > 0 && int.TryParse(words[0], out int count)) {
            frames = count;
            words.RemoveAt(0);
        }
        List<KeyCode> keys = new List<KeyCode>();
        List<string> clicks = new List<string>();
        foreach (string word in words) {
            if (word.StartsWith("mouse=")) {
                float[] xy = word.Substring(6).Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                Input.mousePosition = new Vector3(xy[0], xy[1], 0);
            }
            else if (char.IsLetter(word[0]) && Enum.TryParse(word, out KeyCode key)) {
                keys.Add(key);
            }
            else if (word == "gizmos") {
                SendToAll("OnDrawGizmosSelected");
                frames = 0;
            }
            else {
                clicks.Add(word);
            }
        }
        for (int frame = 0; frame < frames; frame++) {
            // The same keys are held on every frame of the line, so GetKeyDown is true on its
            // first frame only, and only if the previous line's last frame did not hold the key.
            Input.BeginFrame(keys);
            // Messages such as "LoadLevel=RangeLevel" go out once, on the first frame, before
            // Update.
            foreach (string click in clicks) {
                string[] button = click.Split('=', 2);
                SendToAll(button[0], button.Length > 1 ? button[1] : null);
            }
            clicks.Clear();
            SendToAll("Update");
            Physics();
            // The new scene is built after the frame's physics, and any frames left in the line
            // play in it.
            if (SceneManager.requestedIndex >= 0) {
                Build(SceneManager.requestedIndex);
            }
        }
        return State();
    }

    /// <summary>Gravity, the floor (y 0 from x -10 to 50) and the booster's trigger, for the player only.</summary>
    static void Physics() {
        // Velocity gets gravity before it moves the player. From rest at y 0, one 1/60 s frame
        // gives velocity y -0.1635 and y -0.0027, which crosses the floor, so y is set to 0 and
        // the downward velocity is dropped.
        Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
        rb.velocity += new Vector2(0, -9.81f * Time.deltaTime);
        Vector2 from = rb.position, to = from + rb.velocity * Time.deltaTime;
        // Only a player coming from at or above y 0 within x -10 to 50 lands, so past x 50 it
        // keeps falling.
        bool touching = from.y >= 0 && to.y <= 0 && to.x >= -10 && to.x <= 50;
        if (touching) {
            to.y = 0;
            rb.velocity = new Vector2(rb.velocity.x, Math.Max(0, rb.velocity.y));
        }
        rb.position = to;
        if (touching && !touchingFloor) {
            player.SendMessage("OnCollisionEnter2D", new Collision2D());
        }
        touchingFloor = touching;
        bool inside = Math.Abs(to.x - boosterPad.transform.position.x) <= 1 && to.y >= 0 && to.y <= 2;
        if (inside && !inBooster) {
            boosterPad.gameObject.SendMessage("OnTriggerEnter2D", player.GetComponent<Collider2D>());
        }
        inBooster = inside;
        // The camera moves after Update, so ScreenToWorldPoint during Update works from the
        // player's position one frame back.
        camera.transform.position = new Vector3(to.x, to.y, -10);
    }

    static string State() {
        Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
        DistanceJoint2D joint = player.GetComponent<DistanceJoint2D>();
        // GetComponent gives null in the range scene; there the null-conditional yields null and
        // the range controller's flag is read instead.
        bool grounded = player.GetComponent<PlayerController>()?.isGrounded ?? player.GetComponent<PlayerControllerRangeMode>().isGrounded;
        return string.Format(CultureInfo.InvariantCulture,
            "{0}: player {1} velocity {2} grounded {3}, aim {4:F1}, rope {5}, timer '{6}', game over panel {7}, menu panel {8}, timeScale {9}",
            SceneManager.GetActiveScene().name, rb.position, rb.velocity, grounded, player.transform.Find("FirePointAxis").eulerAngles.z,
            joint.enabled ? "on at " + joint.connectedAnchor : "off", manager.timerTxt.text, manager.gameOverPanel.activeSelf,
            manager.gameMenuPanel.activeSelf, Time.timeScale);
    }
}
