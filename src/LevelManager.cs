/*
 * Replaces the current scene with the scene whose name is given.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    public void LoadLevel(string levelName) {
        SceneManager.LoadScene(levelName);
    }
}
