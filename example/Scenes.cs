// The scene files' part, which the engine would load: the build settings and each scene's objects,
// components, children and inspector values. Audio clips are blank placeholders.
using System.Reflection;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// The list order is the build order: Setup is index 0, which Host boots, then Title Screen is
    /// 1 and Game is 2. Clearing first keeps a second Register from adding the scenes twice.
    /// </summary>
    public static void Register() {
        EngineHost.Scenes.Clear();
        EngineHost.Scenes.Add(("Setup", () => new GameObject("Setup", typeof(Setup))));
        EngineHost.Scenes.Add(("Title Screen", LayOutTitleScreen));
        EngineHost.Scenes.Add(("Game", LayOutGame));
    }

    /// <summary>
    /// Runs while EngineHost.loading is set, so AddComponent wakes nothing. Awake comes only after
    /// the whole layout, by which time fields such as lowPassFilter and colorblindToggle are
    /// already filled in.
    /// </summary>
    private static void LayOutTitleScreen() {
        new GameObject("GameManager", typeof(GameManager));
        GameObject music = new GameObject("MusicPlayer");
        MusicPlayer player = music.AddComponent<MusicPlayer>();
        player.lowPassFilter = music.AddComponent<AudioLowPassFilter>();
        // Lengths are in seconds at 44100 Hz, so Title's 60 gives 2,646,000 samples of play before
        // the stub source reports that it has stopped.
        player.musicChoices = new[] { Clip("Silence", 1), Clip("Title", 60), Clip("Start", 2), Clip("Rush", 60), Clip("Zen", 60) };
        GameObject menu = new GameObject("MainMenu");
        menu.AddComponent<MainMenu>().colorblindToggle = Child(menu, "ColorblindToggle").AddComponent<UIToggle>();
        new GameObject("UI Camera", typeof(Camera), typeof(RetinaDisplay));
    }

    private static void LayOutGame() {
        GameObject root = new GameObject("Game");
        Game game = root.AddComponent<Game>();
        // MarkPrefab takes the tile template out of the world, so Board, Start and Update never
        // see it; only copies made of it with Instantiate join the world.
        game.colorTile = TilePrefab();
        game.colorTileHolder = Child(root, "Tiles").transform;
        game.secondsLeft = Label(root, "SecondsLeft", "20");
        game.timeBonus = Label(root, "TimeBonus", "");
        game.secondsLeftTitle = Label(root, "SecondsLeftTitle", "SECONDS LEFT");
        game.scoreLabel = Label(root, "Score", "0");
        game.prismBreakSlider1 = Slider(root, "PrismSlider1");
        game.prismBreakSlider2 = Slider(root, "PrismSlider2");
        game.prismCurve = new AnimationCurve(new Keyframe(3, 0.2f), new Keyframe(10, 0.6f), new Keyframe(20, 1.5f));
        GameObject combo = Child(root, "ComboText");
        game.comboTextDisplay = combo.AddComponent<ComboTextDisplay>();
        game.comboTextDisplay.label = Label(combo, "ComboLabel", "");
        SoundEffectsPlayer sfx = Child(root, "SoundEffects").AddComponent<SoundEffectsPlayer>();
        for (int i = 0; i < 6; i++) {
            // For i from 0 to 5, the slots get clips named Combo3 to Combo8.
            sfx.incrementCombo[i] = Clip("Combo" + (i + 3), 1);
        }
        sfx.largeCombo = new[] { Clip("LargeCombo1", 2), Clip("LargeCombo2", 2), Clip("LargeCombo3", 2) };
        sfx.prismExplosion = Clip("PrismExplosion", 1);
        sfx.prismShift = Clip("PrismShift", 1);
        game.sfxPlayer = sfx;
        GameObject end = Child(root, "EndScreen");
        game.endScreen = end.AddComponent<EndScreen>();
        // Every public instance field that EndScreen itself declares gets a label child named
        // after the field. Each such field must therefore be able to hold a UILabel, or SetValue
        // throws; newHighScore below is filled this way.
        foreach (FieldInfo field in typeof(EndScreen).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
            field.SetValue(game.endScreen, Label(end, field.Name, ""));
        }
        game.endScreen.newHighScore.text = "NEW HIGH SCORE!";
        new GameObject("UI Camera", typeof(Camera), typeof(RetinaDisplay));
    }

    /// <summary>
    /// The template is built in full before MarkPrefab, which removes the object and, recursively,
    /// the children it has at that moment. MarbleShatter is not a child of the tile, so it is
    /// marked on its own.
    /// </summary>
    private static GameObject TilePrefab() {
        GameObject tile = new GameObject("ColorTile");
        ColorTile colorTile = tile.AddComponent<ColorTile>();
        colorTile.tileImage = Child(tile, "TileImage").AddComponent<UISprite>();
        colorTile.glow = Child(tile, "Glow").AddComponent<UISprite>();
        colorTile.glow.spriteName = "Glow";
        colorTile.prismSparkle = Child(tile, "PrismSparkle");
        colorTile.marbleShatter = new GameObject("MarbleShatter");
        EngineHost.MarkPrefab(colorTile.marbleShatter);
        EngineHost.MarkPrefab(tile);
        return tile;
    }

    /// <summary>
    /// Stereo at 44100 Hz with seconds * 44100 samples, so a 2 s clip has 88,200.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 2, 44100, false);

    /// <summary>
    /// Parenting makes the child a non-root object, so a level load removes it together with its
    /// root rather than on its own.
    /// </summary>
    private static GameObject Child(GameObject parent, string name) {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static UILabel Label(GameObject parent, string name, string text) {
        UILabel label = Child(parent, name).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    private static UISlider Slider(GameObject parent, string name) {
        UISlider slider = Child(parent, name).AddComponent<UISlider>();
        slider.foregroundWidget = Child(slider.gameObject, "Foreground").AddComponent<UISprite>();
        return slider;
    }
}
