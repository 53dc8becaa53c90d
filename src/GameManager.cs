/*
 * Keeps the chosen mode and colorblind setting in static fields that survive scene loads, keeps
 * one persistent instance by destroying later duplicates, and loads the Game scene once a mode is
 * set.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameMode gameMode;
    public static bool colorblindMode;
    
    private void Start() {
        if (FindObjectsOfType(typeof(GameManager)).Length > 1) {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    public void SetMode(GameMode g) {
        gameMode = g;
        PlayGame();
    }

    /// <summary>
    /// Maps Relaxed to "Zen", Timed to "Rush" and anything else to "None".
    /// </summary>
    public static string GetModeCommonName() {
        string st;
        switch (gameMode)
        {
            case GameMode.Relaxed:
                st = "Zen";
                break;
            case GameMode.Timed:
                st = "Rush";
                break;
            default:
                st = "None";
                break;

        }
        return st;
    }

    private void PlayGame() {
        Application.LoadLevel("Game");
    }
}
