/*
 * Menu handlers that set the game mode on the persistent GameManager, start matching music, and
 * copy the colorblind toggle into GameManager's static flag.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

    private GameManager gm;
    public UIToggle colorblindToggle;
    private MusicPlayer mp;

    private void Awake() {
        gm = FindObjectOfType(typeof(GameManager)) as GameManager;
        mp = FindObjectOfType(typeof(MusicPlayer)) as MusicPlayer;        
        colorblindToggle.value = GameManager.colorblindMode;
    }

    private void Start() {
        mp.SwitchMusic(1);
    }

    /// <summary>
    /// The music coroutine runs on the persistent MusicPlayer, so it keeps going after SetMode
    /// loads the Game scene.
    /// </summary>
    public void SetToTimedMode() {
        gm.SetMode(GameMode.Timed);

        mp.StartCoroutine(mp.MelodyMusic());

    }

    public void SetToRelaxedMode() {
        gm.SetMode(GameMode.Relaxed);

        mp.StartCoroutine(mp.MellowMelodyMusic());
    }

    public void ColorBlindToggle() {
        GameManager.colorblindMode = colorblindToggle.value;
    }
}
