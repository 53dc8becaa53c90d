/*
 * Drives one board tile: it stores the tile's color and power and picks a sprite named after
 * whichever of the two was set last. Plain tiles show a glow and powered tiles show a sparkle.
 * Rainbow tiles spin every frame. Glow tints the glow by color, and CreateMarbleShatter leaves a
 * detached effect where the tile sits. Chain reactions are handed to the owning Game by ID.
 */
using UnityEngine;

public class ColorTile : MonoBehaviour {
	public ColorOfTile tileColor;
	public TilePower tilePower;
	
	public UISprite tileImage;
	public UISprite glow;
	
	
	public Game game;
	/// <summary>
	/// Passed to Game.ChainReaction so the game knows which tile set off the reaction.
	/// </summary>
	public int ID;
	
	public GameObject marbleShatter;
	
	public GameObject prismSparkle;
	
	// Use this for initialization
	void Awake () {

	}
	
	void Start () {
	
	}
		
	// Update is called once per frame
	void Update () {
		// Rainbow tiles turn 30 degrees per second about z; deltaTime keeps the speed independent
		// of frame rate.
		if (tileColor == ColorOfTile.Rainbow) {
			transform.Rotate(new Vector3(0,0,30*Time.deltaTime));
		}
	}
	
	/// <summary>
	/// The sprite name comes from the enum name, so Red gives "Red", or "Block_Red" in colorblind
	/// mode. Calling this after SetPower replaces the power sprite with the color sprite.
	/// </summary>
	public void SetColor(ColorOfTile c) {
		tileColor = c;
		if (GameManager.colorblindMode) {
			tileImage.spriteName = "Block_" + c.ToString();
		} else {
			tileImage.spriteName = c.ToString();
		}
		// Powered tiles swap the glow for the sparkle, so the two never show together after this
		// call.
		if (tilePower == TilePower.None) {
			glow.enabled = true;
			prismSparkle.SetActive(false);
		} else {
			glow.enabled = false;
			prismSparkle.SetActive(true);	
		}
	}
	
	public void SetColor(int i) {
		// Enum casts don't check the value, so an undefined number reaches SetColor and its
		// ToString gives a sprite name made of digits.
		SetColor((ColorOfTile) i);
	}
	
	public void SetPower(TilePower p) {
		tilePower = p;
		// Replaces the color sprite with one named after the power.
		tileImage.spriteName = p.ToString();
		if (tilePower == TilePower.None) {
			glow.enabled = true;
			prismSparkle.SetActive(false);
		} else {
			glow.enabled = false;
			prismSparkle.SetActive(true);	
		}		
	}
	
	public void StartChainReaction() {
		// The coroutine runs on the Game component rather than this tile, so it keeps running even
		// if this tile is destroyed.
		game.StartCoroutine(game.ChainReaction(ID));
	}
	
	public void Glow(bool forceWhite) {
		glow.enabled = true;
		glow.depth = 20;
		if (!forceWhite) {
			// glow based on tile color
			switch (tileColor) {
			case ColorOfTile.Red:
				glow.color = new Color32(255,0,0,128);
				break;
			case ColorOfTile.Orange:
				glow.color = new Color32(255,128,0,128);
				break;
			case ColorOfTile.Yellow:
				glow.color = new Color32(255,255,0,128);
				break;
			case ColorOfTile.Green:
				glow.color = new Color32(64,255,128,128);
				break;
			case ColorOfTile.Blue:
				glow.color = new Color32(0,128,255,128);
				break;
			case ColorOfTile.Purple:
				glow.color = new Color32(255,0,255,128);
				break;
			}
		} else {
			glow.color = new Color32(255,255,255,128);
		}
	}
	
	public void CreateMarbleShatter() {
		GameObject marbleFX = Instantiate(marbleShatter) as GameObject;
		// Parenting to the tile's parent first lets localPosition place the effect exactly on the
		// tile. Clearing the parent afterwards keeps that world position while freeing the effect
		// from the board's transform.
		marbleFX.transform.parent = transform.parent;
		marbleFX.transform.localPosition = transform.localPosition;
		marbleFX.transform.localScale = Vector3.one;
		marbleFX.transform.parent = null;
	}
}
