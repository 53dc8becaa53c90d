/*
 * Runs one round of a tile-chain game on a 9-by-7 grid stored column by column, so index i sits in
 * column i/height and row i%height. ChainReaction runs once per tapped tile. It uses
 * ChainReactionCycle to spread through same-colored neighbours in timed waves and to recolor the
 * tiles those waves touch through the reaction tables. Afterwards it applies prism breaks, the
 * mode's time or turn bonus, score and the prism meter, then compacts each column and drops in new
 * tiles. Start picks Timer or TurnBased from the static GameManager mode; that coroutine owns
 * isPlaying, which gates new reactions, and shows the end screen when time or turns run out.
 * isReacting keeps reactions from overlapping, since the tile lists and counters are shared across
 * a whole reaction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour {
    /// <summary>
    /// Copied from GameManager.gameMode in Start; it chooses the timer or turn loop, the bonus
    /// rules, the prism kind and the prism break effect.
    /// </summary>
    public GameMode gameMode;

#region holding cells
    public GameObject colorTile;
    public Transform colorTileHolder;
#endregion

#region timer variables
    /// <summary>
    /// Remaining time in Timed mode, clamped to 0..maxSeconds whenever a reaction adds a bonus.
    /// </summary>
    private float seconds;
    private float startingSeconds = 20;
    private float maxSeconds = 40;
    /// <summary>
    /// Unscaled play time, counted only once score is above zero.
    /// </summary>
    [HideInInspector] public float totalSeconds;
    private int startingTurns = 20;
    /// <summary>
    /// Speed factor set by SetScore, from 1 to 1.25. It is 0 until the first SetScore, so the Timed
    /// countdown does not move before the first reaction ends. It also divides prism meter gains.
    /// </summary>
    private float timeScaleFake;
    public UILabel secondsLeft;
    public UILabel timeBonus;
    public UILabel secondsLeftTitle;
    /// <summary>
    /// Turns left in Relaxed mode; TurnBased ends the game when this reaches 0.
    /// </summary>
    private int turnsLeft;
    [HideInInspector] public int totalTurns;
#endregion

#region score variables
    [HideInInspector] public int score;
    public UILabel scoreLabel;
#endregion
    private bool isPlaying;
    /// <summary>
    /// Color value per grid index, kept in step with colorTiles when tiles are created, recolored
    /// or moved; PrismBreak reads and rewrites it.
    /// </summary>
    private int[] colorInts;
    private ColorTile[] colorTiles;

#region chain reaction variables
    /// <summary>
    /// Nine columns by seven rows gives 63 slots; index = column * height + row is used everywhere.
    /// </summary>
    private int width = 9, height = 7;
    private float tileSpacing = 68;
    /// <summary>
    /// affectedTiles holds tiles recolored in the current wave, activatedTiles holds tiles joining
    /// the next wave, and deadTiles holds tiles removed when the reaction ends.
    /// </summary>
    private List<int> affectedTiles = new List<int>();
    private List<int> activatedTiles = new List<int>();
    private List<int> deadTiles = new List<int>();
    /// <summary>
    /// totalActivatedTiles is the combo size that drives sound, bonuses, score and the prism meter;
    /// cycle caps the number of waves at 63.
    /// </summary>
    private int totalActivatedTiles, cycle;
    private ColorOfTile currentColor;
    private bool isReacting, clickedRainbow;
    public ComboTextDisplay comboTextDisplay;

    /// <summary>
    /// Indexed by the hit tile's color value; the result is its new color, or -1 for no change. Red
    /// swaps 2 with 3 and 5 with 6, yellow swaps 1 with 2 and 4 with 5, blue swaps 1 with 6 and 3
    /// with 4.
    /// </summary>
    private int[] redReaction = { -1, -1, 3, 2, -1, 6, 5 };
    private int[] yellowReaction = { -1, 2, 1, -1, 5, 4, -1 };
    private int[] blueReaction = { -1, 6, -1, 4, 3, -1, 1 };

    /// <summary>
    /// Turns gained per combo size, indexed by totalActivatedTiles clamped to 0..32: a 1-tile combo
    /// gives -1, 2 or 3 tiles give 0, 4 gives +1, and 32 or more give +10.
    /// </summary>
    private int[] turnBonusTable = {-2,-1,0,0,1,2,2,3,3,4,4,4,5,5,5,5,5,6,6,6,7,7,7,7,8,8,8,8,9,9,9,9,10 };
    /// <summary>
    /// Points for combo sizes 0..23 (24 entries); SetScore uses a linear formula above 23.
    /// </summary>
    private int[] scoreBonusTable =  {0, 1, 2, 3, 4,  5, 10, 20,30,40,50,60,80,100,125,150,175,200,250,300,350,400,450,500, };

#endregion

#region prism variables
    /// <summary>
    /// Fill of the current prism meter; each whole unit above 1 becomes one prism tile in the next
    /// refill.
    /// </summary>
    private float prismBreakLevel;
    /// <summary>
    /// Which slider is filling, 1 or 2; they alternate each time the meter overflows.
    /// </summary>
    private int prismBreakSliderChoice;
    public UISlider prismBreakSlider1;
    public UISlider prismBreakSlider2;
    public AnimationCurve prismCurve;
    /// <summary>
    /// Prisms earned in this reaction, used up as refill slots are marked for prisms.
    /// </summary>
    private int prismBreaks;
    /// <summary>
    /// isPrismBreak is set when any prism joins the reaction. clickedPrismBreak is set only when
    /// the tapped tile itself is a prism, which selects the Relaxed color-shift effect.
    /// </summary>
    private bool isPrismBreak, clickedPrismBreak;
    /// <summary>
    /// Prism tiles hit in this reaction; in Timed mode each one clears its row and column.
    /// </summary>
    private List<int> prismBreakTiles = new List<int>();
#endregion

#region overall game meta variables
    [HideInInspector] public int totalPrisms;
    [HideInInspector] public int totalMarblesDestroyed;
    [HideInInspector] public int largestCombo;
#endregion

#region other
    public SoundEffectsPlayer sfxPlayer;
    public EndScreen endScreen;
#endregion

    /// <summary>
    /// The arrays must exist before CreateGrid fills them. The mode coroutine then sets isPlaying,
    /// so no reaction runs before it starts. The bonus label starts fully transparent, and slider 1
    /// fills first.
    /// </summary>
    private void Start() {

        gameMode = GameManager.gameMode;

#region initialize game values
        colorInts = new int[width*height];
        colorTiles = new ColorTile[width*height];
        CreateGrid();

        switch (gameMode)
        {
            case GameMode.Timed:
                StartCoroutine(Timer());

                break;

            case GameMode.Relaxed:
                StartCoroutine(TurnBased());
                secondsLeftTitle.text = "TURNS LEFT";
                break;

            default:
                break;
        }

        scoreLabel.text = score.ToString();
        TweenAlpha.Begin(timeBonus.gameObject, 0f, 0f);

        prismBreakSlider1.value = 0;
        prismBreakSlider2.value = 0;
        prismBreakSliderChoice = 1;

#endregion
    }

    /// <summary>
    /// Reloading the Game scene rebuilds this component, so every field returns to its initial
    /// value.
    /// </summary>
    public void NewGame() {
        Application.LoadLevel("Game");
    }

    public void MainMenu() {
        Application.LoadLevel("Title Screen");
    }

    /// <summary>
    /// Fills every slot with 1, 3 or 5 (a random 0..2, doubled, plus one).
    /// </summary>
    private void CreateGrid() {
        for (int i = 0; i < colorInts.Length; i++) {
            int newColor = Random.Range(0,3) * 2 + 1;
            CreateTile(i, newColor, TilePower.None);
        }
    }

    /// <summary>
    /// Records the color, spawns the tile under the holder, links its game and ID back to this
    /// grid, and drops it from 600 units above its slot. Example: i = 10 is column 1, row 3, and
    /// lands at (68, 204).
    /// </summary>
    private void CreateTile(int i, int newColor, TilePower p) {
        colorInts[i] = newColor;
        GameObject newTile = Instantiate(colorTile) as GameObject;
        Transform tileT = newTile.transform;
        tileT.parent = colorTileHolder;
        tileT.localScale = Vector3.one;
        tileT.localPosition = new Vector3((i/height)* tileSpacing, (i%height) * tileSpacing + 600);
        colorTiles[i] = newTile.GetComponent<ColorTile>();
        colorTiles[i].SetColor((ColorOfTile)(colorInts[i]));
        if (p != TilePower.None) {
            colorTiles[i].SetPower(p);
        }
        colorTiles[i].game = this;
        colorTiles[i].ID = i;

        TileFall(newTile, new Vector3((i/height)* tileSpacing, (i%height) * tileSpacing));
    }

    /// <summary>
    /// Tweens in local space with a bounce over 1 to 1.2 seconds, so tiles land slightly out of
    /// step.
    /// </summary>
    private void TileFall(GameObject g, Vector3 v) {
        iTween.MoveTo(g, iTween.Hash("position", v, "islocal", true, "easetype", "easeOutBounce", "time" , Random.Range(1f, 1.2f)));
    }

#region Chain Reaction Methods
    /// <summary>
    /// Ignored unless the round is live and no other reaction is running. Runs waves 0.05 seconds
    /// apart, then in order: combo sound and text, prism break, mode bonus, score, prism meter and
    /// column refill. The bonus and score come after the prism break because the break adds to
    /// totalActivatedTiles.
    /// </summary>
    public IEnumerator ChainReaction(int startTile) {

        if (isPlaying && !isReacting) {
            isReacting = true;
            prismBreakTiles = new List<int>();
            isPrismBreak = false;
            clickedPrismBreak = false;
            // The tapped tile forms the first wave and ChainReactionCycle counts it, so
            // totalActivatedTiles ends at 1 or more.
            activatedTiles.Add(startTile);
            if (colorTiles[startTile].tilePower == (TilePower.WhitePrism) || colorTiles[startTile].tilePower == TilePower.BlackPrism) {
                //Activate the prism!
                isPrismBreak = true;
                prismBreakTiles.Add(startTile);
                clickedPrismBreak = true;
            }
            else if (colorTiles[startTile].tileColor == ColorOfTile.Rainbow) {
                clickedRainbow = true;
            }
            cycle = 0;
            totalActivatedTiles = 0;
            // Spreading follows the tapped tile's color for the whole reaction.
            currentColor = colorTiles[startTile].tileColor;
            prismBreaks = 0;
            // Stops when a wave activates nothing, or after at most 63 waves.
            while (activatedTiles.Count  > 0 && cycle < width*height) {
                ChainReactionCycle();
                yield return new WaitForSeconds(0.05f);
            }

            sfxPlayer.PlayComboEffect(totalActivatedTiles);

            if (totalActivatedTiles > largestCombo) {
                largestCombo = totalActivatedTiles;
            }

            // Combo text appears only for 4 or more tiles, placed over the tapped tile.
            if (totalActivatedTiles >= 4) {
                comboTextDisplay.StartCoroutine(comboTextDisplay.FloatLabel(totalActivatedTiles));
                comboTextDisplay.transform.localPosition = colorTiles[startTile].transform.localPosition;
            }

            yield return new WaitForSeconds(0.17f);

            if (prismBreakTiles.Count  > 0) {
                PrismBreak();
                yield return new WaitForSeconds(0.5f);
            }

            switch (gameMode) {
                case GameMode.Timed:
                    // No bonus is given once time has already run out.
                    if (seconds > 0) {
                        float timeBonusThreshold = 2;
                        float timeBonusAmount;
                        // Example: 1 tile gives -2 seconds, 2 tiles give -1, 3 give +1 and 6 give
                        // +4; seconds then stay within 0..40.
                        if (totalActivatedTiles <= 2) {
                            timeBonusAmount = totalActivatedTiles - 3;
                        }
                        else {
                            timeBonusAmount = totalActivatedTiles - timeBonusThreshold;
                        }
                        seconds += timeBonusAmount;
                        seconds = Mathf.Clamp(seconds, 0, maxSeconds);

                        // The label appears at once and then fades out over one second.
                        if (timeBonusAmount != 0) { 
                            if (timeBonusAmount > 0.01f) {
                                timeBonus.text = "+" + (totalActivatedTiles - timeBonusThreshold).ToString();
                                timeBonus.color = Color.green;
                            }
                            else if (timeBonusAmount < 0.01f) {
                                timeBonus.text = timeBonusAmount.ToString();
                                timeBonus.color = Color.red;
                            }
                            TweenAlpha.Begin(timeBonus.gameObject, 0f, 1f);
                            TweenAlpha.Begin(timeBonus.gameObject, 1f, 0f);
                        }
                    }
                    break;
                case   GameMode.Relaxed:
                    int turnBonusAmount = turnBonusTable[Mathf.Clamp(totalActivatedTiles, 0, turnBonusTable.Length-1)];
                    // Any prism break earns at least one turn.
                    if (isPrismBreak && turnBonusAmount < 1) {
                        turnBonusAmount = 1;
                    }
                    turnsLeft = Mathf.Clamp(turnsLeft + turnBonusAmount, 0, 100000000);

                    if (turnBonusAmount != 0) {
                        if (turnBonusAmount > 0) {
                            timeBonus.text = "+" + turnBonusAmount.ToString();
                            timeBonus.color = Color.green;
                        }
                        else if (turnBonusAmount < 0) {
                            timeBonus.text = turnBonusAmount.ToString();
                            timeBonus.color = Color.red;
                        }
                        TweenAlpha.Begin(timeBonus.gameObject, 0f, 1f);
                        TweenAlpha.Begin(timeBonus.gameObject, 1f, 0f);

                    }
                    // After the bonus, the reaction itself costs one turn, so a 1-tile combo loses
                    // two turns in total.
                    yield return new WaitForSeconds(0.2f);
                    turnsLeft--;
                    totalTurns++;
                    break;
                default:
                    break;
            }


            SetScore();
        
            // The meter grows only after reactions of three or more tiles that broke no prism. The
            // curve gain is divided by the speed factor, so the meter fills more slowly at high
            // scores.
            if (!isPrismBreak && totalActivatedTiles > 2) { 
                prismBreakLevel += prismCurve.Evaluate(totalActivatedTiles) / timeScaleFake;
                // On overflow the other slider becomes the filling one: the full slider is pinned
                // at 1 and the depth swap changes which is drawn on top. Each whole unit over 1
                // earns a prism; for example, a level of 2.3 yields 2 prisms and leaves 0.3.
                if (prismBreakLevel > 1f) {
                    if (prismBreakSliderChoice == 1) {
                        prismBreakSlider1.value = 1;
                        prismBreakSlider2.value = 0;
                        prismBreakSlider2.foregroundWidget.depth = 14;
                        prismBreakSliderChoice = 2;
                    }
                    else if (prismBreakSliderChoice == 2) {
                        prismBreakSlider1.value = 0;
                        prismBreakSlider2.value = 1;
                        prismBreakSlider2.foregroundWidget.depth = 12;
                        prismBreakSliderChoice = 1;
                    }
                    while (prismBreakLevel > 1f) {
                        prismBreakLevel--;
                        prismBreaks++;
                        totalPrisms++;
                    }
                }
                if (prismBreakSliderChoice == 1) {
                    prismBreakSlider1.value = prismBreakLevel;
                }
                else {
                    prismBreakSlider2.value = prismBreakLevel;
                }
            }


            // Dead tiles are hidden first so the compaction below treats them as gaps; their
            // objects are destroyed only after the grid is rebuilt.
            List<GameObject> deadTilesList = new List<GameObject>();
            for (int i = 0; i < deadTiles.Count; i++) {
                colorTiles[deadTiles[i]].gameObject.SetActive(false);
                deadTilesList.Add(colorTiles[deadTiles[i]].gameObject);
            }
            // One flag per removed tile, with the first prismBreaks set. Prisms beyond the number
            // of removed tiles are not placed, because prismBreaks is reset at the next reaction.
            List<bool> prismPlacement = new List<bool>();
            for (int i = 0; i < deadTilesList.Count; i++) {
                if (prismBreaks > 0) {
                    prismPlacement.Add(true);
                    prismBreaks--;
                }
                else {
                    prismPlacement.Add(false);
                }
            }

            // Fisher-Yates shuffle, so prisms land in random refill slots.
            int randomCount = deadTilesList.Count;
            while (randomCount > 0) {
                randomCount --;
                int random = Random.Range(0, randomCount + 1);
                bool temp = prismPlacement[random];
                prismPlacement[random] = prismPlacement[randomCount];
                prismPlacement[randomCount] = temp;
            }

            int prismPlacementLocation = 0;
            // In each column, active tiles slide down to the lowest rows in their old order, and
            // their ID and colorInts move to the new index. The freed top slots are refilled, each
            // using one placement flag. Example: if rows 1 and 4 die, rows 2 and 3 move to 1 and
            // 2, rows 5 and 6 move to 3 and 4, and rows 5 and 6 are refilled.
            for (int w = 0; w < width; w++) {
                int stackHeight = 0;
                for (int h = 0; h < height; h++) {
                    if (colorTiles[w * height + h].gameObject.activeSelf) {
                        int ID = w * height + stackHeight;
                        colorTiles[ID] = colorTiles[w * height + h];
                        colorTiles[ID].ID = ID;
                        colorInts[ID] = (int)colorTiles[ID].tileColor;
                        stackHeight++;
                        TileFall(colorTiles[ID].gameObject, new Vector3((ID/height)* tileSpacing, (ID%height) * tileSpacing));
                    }
                }
                for (int s = stackHeight; s < height; s++) {
                    if(prismPlacement[prismPlacementLocation] == true) {

                        // Relaxed prisms are black with color 0; Timed prisms are white with color
                        // 7.
                        switch (gameMode) {
                            case GameMode.Relaxed:
                                CreateTile(w*height + s, 0, TilePower.BlackPrism);
                                break;
                            case GameMode.Timed:
                                CreateTile(w*height + s, 7, TilePower.WhitePrism);
                                break;
                            default:
                                break;
                        }
                    }
                    else {
                        // Half the time any value 1..6; otherwise a 1-in-20 chance of 7 (2.5%
                        // overall); otherwise 1, 3 or 5.
                        if (Random.Range(0,2) == 0) {
                            CreateTile(w*height + s, Random.Range(1, 7), TilePower.None);
                        }
                        else if (Random.Range(0,20) == 0) {
                            CreateTile(w*height + s, 7, TilePower.None);
                        }
                        else {
                            CreateTile(w*height + s, Random.Range(0,3) * 2 + 1, TilePower.None);
                        }
                    }
                    prismPlacementLocation ++;
                }
            }

            for (int i = 0; i < deadTilesList.Count; i++) {
                totalMarblesDestroyed++;
                Destroy(deadTilesList[i]);
            }

            // Cleared only here, because PrismBreak and the compaction read it after the waves
            // end.
            deadTiles = new List<int>();
            isReacting = false;
        }
    }

    /// <summary>
    /// Processes one wave. The previous wave's tiles are counted, and each one's valid neighbours
    /// are handled by type: matching tiles join the next wave; prisms join and are queued for
    /// breaking, and a white prism takes the reaction color; rainbow tiles join, take the color and
    /// glow; all other tiles are recolored by the current color's table. After its neighbours are
    /// handled, each reacting tile is marked dead through TileGlow.
    /// </summary>
    private void ChainReactionCycle() {
        cycle ++;
        totalActivatedTiles += activatedTiles.Count;
        List<int> reactingTiles = activatedTiles;
        activatedTiles = new List<int>();
        // affectedTiles is fresh for each wave, so a tile recolored in this wave cannot be
        // recolored again until the next.
        affectedTiles = new List<int>();
        for (int j = 0; j < reactingTiles.Count; j++) {
            List<int> neighbourList = FindNeighbours(reactingTiles[j]);
            for (int i = 0; i < neighbourList.Count; i++) {
                ColorTile iTile = colorTiles[neighbourList[i]];
                if (iTile.tileColor == currentColor) {
                    activatedTiles.Add(neighbourList[i]);
                }
                else if (iTile.tilePower == TilePower.WhitePrism || iTile.tilePower == TilePower.BlackPrism) {
                    //add prism to the break board
                    isPrismBreak = true;
                    activatedTiles.Add(neighbourList[i]);
                     
                    if (iTile.tilePower == TilePower.WhitePrism) {
                        iTile.tileColor = currentColor;
                    }
                    prismBreakTiles.Add(neighbourList[i]);
                }
                else if (iTile.tileColor == ColorOfTile.Rainbow) {
                    activatedTiles.Add(neighbourList[i]);
                    iTile.tileColor = currentColor;
                    iTile.Glow(true);
                }
                else { 
                    int newColor = -1;
                    switch (currentColor) {
                        case ColorOfTile.Red:
                            // The tables have seven entries, so the hit tile's value must be in
                            // 0..6.
                            newColor = redReaction[(int)iTile.tileColor];
                            break;
                        case ColorOfTile.Yellow:
                            newColor = yellowReaction[(int)iTile.tileColor];
                            break;
                        case ColorOfTile.Blue:
                            newColor = blueReaction[(int)iTile.tileColor];
                            break;
                        default:
                            newColor = -1;
                            break;
                    }
                    // A neighbour with no reaction (-1), or any neighbour when the current color
                    // has no table, is left untouched and not marked affected.
                    if (newColor >= 0) {
                        iTile.SetColor(newColor);
                        affectedTiles.Add(iTile.ID);
                        colorInts[neighbourList[i]] = newColor;
                    }
                }
            }
            TileGlow(reactingTiles[j], false);
        }
    }

    /// <summary>
    /// Returns up to four orthogonal neighbours: n-1 and n+1 are the adjacent rows in the same
    /// column, and n-height and n+height are the adjacent columns. The modulo checks stop n±1 from
    /// wrapping into another column: for n = 7 (column 1, row 0), (7-1) % 7 = 6, so 6 is skipped.
    /// For n = 0, C# gives -1 % 7 = -1, so the range check in IsValidNeighbour rejects it instead.
    /// </summary>
    private List<int> FindNeighbours(int n) {
        List<int> l = new List<int>();
        //left
        if ((n-1) % height != height - 1) {
            if (IsValidNeighbour(n-1)) {
                l.Add( n-1);
            }
        }
        //right
        if ((n+1) % height != 0) {
            if (IsValidNeighbour(n+1)) {
                l.Add( n+1);
            }
        }
        //down
        if (IsValidNeighbour(n - height)) {
            l.Add(n - height);
        }
        //up
        if (IsValidNeighbour(n + height)) {
            l.Add(n + height);
        }

        return l;
    }

    /// <summary>
    /// Rejects indices off the grid and any tile already recolored this wave, already queued for
    /// the next wave, or dead.
    /// </summary>
    private bool IsValidNeighbour(int n) {
        bool valid = true;
        if (n < 0 || n > width*height - 1) {
            valid = false;
        }
        if (affectedTiles.Contains(n)) {
            valid = false;
        }
        if (activatedTiles.Contains(n)) {
            valid = false;
        }
        if(deadTiles.Contains(n)) {
            valid = false;
        }
        return valid;
    }
#endregion

#region Timer Methods
    /// <summary>
    /// Shows the starting time and opens play, then waits 2.5 seconds before counting down each
    /// frame, scaled by timeScaleFake. Above 10 seconds it shows whole seconds; at 10 or below, a
    /// floored tenth, so 7.38 shows as 7.3.
    /// </summary>
    private IEnumerator Timer() {
        secondsLeft.text = ((int)startingSeconds).ToString();
        seconds = startingSeconds;
        isPlaying = true;
        yield return new WaitForSeconds(2.5f);
        while (seconds > 0) {
            if (score > 0) {
            	totalSeconds += Time.deltaTime;
            }
            seconds -= Time.deltaTime * timeScaleFake;
            if (seconds > 10) { 
                secondsLeft.text = ((int)seconds).ToString();
            }
            else {
                secondsLeft.text = (Mathf.Floor(seconds * 10) / 10).ToString("F1");
            }
            yield return null;
        }

        // Ending play blocks new reactions, but a reaction already running still finishes.
        secondsLeft.text = "0.0";
        secondsLeft.color = Color.red;
        isPlaying = false;
        yield return new WaitForSeconds(1);
        endScreen.ShowEndScreen();
    }

    /// <summary>
    /// Polls every frame until turns reach 0, then ends play and shows the end screen a second
    /// later; turnsLeft changes only in ChainReaction.
    /// </summary>
    private IEnumerator TurnBased() {
        secondsLeft.text = startingTurns.ToString();
        turnsLeft = startingTurns;
        isPlaying = true;
        while (isPlaying) {
            secondsLeft.text = turnsLeft.ToString();
            if (turnsLeft <= 0) {
                secondsLeft.color = Color.red;
                isPlaying = false;
                yield return new WaitForSeconds(1);
                endScreen.ShowEndScreen();
            }
            yield return null;
        }
    }
#endregion

#region Scoring methods
    /// <summary>
    /// Combos up to 23 tiles use the table; larger combos score (n - 18) * 100, so 24 tiles give
    /// 600. The speed factor then becomes 1 + score / 50000 and reaches its 1.25 cap at 12500
    /// points.
    /// </summary>
    private void SetScore() {
        if (totalActivatedTiles <= 23) {
            score += scoreBonusTable[totalActivatedTiles];
        }
        else {
            score += (totalActivatedTiles - 18) * 100;
        }

        scoreLabel.text = score.ToString();

        timeScaleFake = Mathf.Clamp((1f + (score / 50000f)), 1.0f, 1.25f);
    }
#endregion

#region Marble break methods    
    /// <summary>
    /// Marks a tile for removal when the reaction ends and starts its glow.
    /// </summary>
    private void TileGlow(int i, bool glowWhite) {
        deadTiles.Add(i);
        colorTiles[i].Glow(glowWhite);
    }
#endregion

#region Prism methods
    /// <summary>
    /// Relaxed with a tapped prism: every tile holding 2 or 4 moves one step up or down at random,
    /// 6 becomes 5 or wraps to 1, and other values stay. Relaxed with a prism reached by the chain:
    /// every live tile matching the reaction color is removed and counted. Timed: each broken prism
    /// removes its whole row and column.
    /// </summary>
    private void PrismBreak() {
        if (gameMode == GameMode.Relaxed) {
            if (clickedPrismBreak) {

                for (int i = 0; i < colorTiles.Length; i++) {
                    int increment = -1;
                    if (Random.Range(0,2) == 1) {
                        increment = 1;
                    }
                    if (colorInts[i] == 2 || colorInts[i] == 4) {
                        colorInts[i] += increment;
                    }
                    else if (colorInts[i] == 6) {
                        if (increment == -1) {
                            colorInts[i] += increment;
                        }
                        else {
                            colorInts[i] = 1;
                        }
                    }
                    if (colorInts[i] > 0) {
                        colorTiles[i].SetColor(colorInts[i]);
                    }
                }
                sfxPlayer.PlayPrismShift();
            }
            else {
                for (int i = 0; i < colorTiles.Length; i++) {
                    if (!deadTiles.Contains(i)) {

                        if (colorInts[i] > 0) {
                            colorTiles[i].SetColor(colorInts[i]);
                        }
                        
                        // colorInts still holds the colors left after the waves, so this finds
                        // tiles matching the reaction color anywhere on the board.
                        if (colorInts[i] == (int)currentColor) {
                            Debug.Log(i + " should be affected");
                            totalActivatedTiles ++;
                            deadTiles.Add(i);

                            colorTiles[i].Glow(true);
                            colorTiles[i].Invoke("CreateMarbleShatter", 0.7f);
                        }
                    }
                }
                sfxPlayer.PlayPrismExplosion();
                iTween.ShakePosition(colorTileHolder.gameObject, iTween.Hash("islocal", false, "amount", new Vector3(0.04f,0.04f,0.04f), "time", 0.5f, "delay", 0.7f));
            }
        }
        else if (gameMode == GameMode.Timed) {
            for (int i = 0; i < prismBreakTiles.Count; i++) {
                int ID = prismBreakTiles[i];
                // Example: prism 10 is row 3, column 1, so it clears 3, 10, 17 ... 59 and 7
                // through 13; tile 10 is hit twice but counted once.
                int row = ID % height;
                for (int j = 0; j < width; j++) {
                    PrismBreakTileChange(j * height + row);
                    Debug.Log(j * height + row + " should be affected");
                    colorTiles[j * height + row].Invoke("CreateMarbleShatter", 0.5f);

                }
                int column = ID / height;

                Debug.Log(ID + " " + row + " " + column);
                for (int j = 0; j < height; j++) {
                    PrismBreakTileChange(column * height + j);
                    colorTiles[column * height + j].Invoke("CreateMarbleShatter", 0.5f);
                }
            }
            sfxPlayer.PlayPrismExplosion();
            iTween.ShakePosition(colorTileHolder.gameObject, iTween.Hash("islocal", false, "amount", new Vector3(0.04f,0.04f,0.04f), "time", 0.5f, "delay", 0.5f));
        }
    }

    /// <summary>
    /// A tile that is already dead only glows again, so tiles shared by rows, columns and the chain
    /// are counted once.
    /// </summary>
    private void PrismBreakTileChange(int p) {
        Debug.Log("Glow white!");
        if (deadTiles.Contains(p)) {
            colorTiles[p].Glow(true);
        }
        else {
            TileGlow(p, true);	//shatters the marble white glow then marble disappears
            totalActivatedTiles ++;
        }
    }
#endregion
}
