/*
 * Times a run between two flag objects and handles falling out of the level, pausing, resuming and
 * restarting. Each frame Update checks the player's position against flags[0], flags[1] (so the
 * list needs at least two entries) and the yDeath height, and writes the running time into
 * timerTxt. The start and isEnded flags make the timer start and stop once per scene load. The
 * public methods show or hide the two panels and set Time.timeScale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cinemachine;
using TMPro;

public class GameManager : MonoBehaviour
{
    public GameObject player;
    public List<GameObject> flags = new List<GameObject>();
    public TMP_Text timerTxt;
    public bool isStarted, isEnded;
    public bool start;
    public float timer;
    public float finalTime;
    public float startTime;
    float decimalPoints;
    public float yDeath;
    public GameObject gameOverPanel;
    public GameObject gameMenuPanel;
    public CinemachineVirtualCamera CMcam;

    private void Start() {
        gameOverPanel.SetActive(false);
        gameMenuPanel.SetActive(false);
        // Time.timeScale is global and survives a scene load, so a restart from the paused menu
        // would stay frozen without this reset.
        Time.timeScale = 1;
    }

    private void Update() {
        // Fractional seconds, e.g. timer 12.345 gives 0.345, cut to whole milliseconds, and dropping
        // the "0." prefix shows "345".
        decimalPoints = timer % 1;
        string decimalString = ((int)(decimalPoints * 1000) / 1000f).ToString("0.000");
        decimalString = string.Join(string.Empty, decimalString.Skip(2));

        if (player.transform.position.x > flags[0].transform.position.x && !start) {
            isStarted = true;
            start = true;
        }

        if (isStarted) {
            // Whole seconds come from the text before the dot, e.g. 12.345 gives "12s : 345 ms";
            // the text is set before the increment, so it shows last frame's value.
            timerTxt.text = timer.ToString().Split(".")[0] + "s : " + decimalString + " ms";
            Debug.Log(decimalPoints.ToString().Length);
            timer += Time.deltaTime;
        }

        if (player.transform.position.x > flags[1].transform.position.x && !isEnded) {
            finalTime = timer;
            // The start flag stays true, so clearing isStarted stops the timer for good and
            // finalTime keeps the finish value.
            isStarted = false;
            Debug.Log("Ended");
            timerTxt.text = timer.ToString().Split(".")[0] + "s : " + decimalString + " ms";
            isEnded = true;
        }

        // Runs every frame while below yDeath, but GameOver only shows the panel and does not
        // pause.
        if (player.transform.position.y < yDeath) {
            GameOver();
        }
    }

    void OnDrawGizmosSelected() {
        Gizmos.DrawLine(new Vector3(-1000, yDeath, 0), new Vector3(1000, yDeath, 0));
    }

    public void GameOver() {
        Debug.Log("Game Over");
        gameOverPanel.SetActive(true);
    }

    public void ResumeGame() {
        Time.timeScale = 1;
        gameOverPanel.SetActive(false);
        gameMenuPanel.SetActive(false);
    }

    public void RestartGame() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void GameMenu() {
        gameMenuPanel.SetActive(true);
        // With timeScale 0, Time.deltaTime is 0, so the timer and physics stop while Update keeps
        // running.
        Time.timeScale = 0;
    }
}
