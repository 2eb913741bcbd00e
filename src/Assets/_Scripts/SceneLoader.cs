/*
 * Pressing Escape saves the game and then quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            SaveSystem.SaveData(FindObjectOfType<GameStatus>());
            Application.Quit();
        }
    }
}
