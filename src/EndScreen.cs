/*
 * Builds the end-of-game summary. Each stat of the finished game is shown beside its all-time
 * best, which PlayerPrefs stores per mode under a key made of the stat name plus suffix. Each stat
 * is also sent as an analytics design event. When a value beats the stored best, or no best exists
 * yet, a New helper saves it, shows it as the best and turns the current label yellow.
 * ShowEndScreen must set suffix before any key is built.
 */
using UnityEngine;

public class EndScreen : MonoBehaviour {
	
	public UILabel scoreThis;
	public UILabel scoreAllTime;
	public UILabel comboThis;
	public UILabel comboAllTime;
	public UILabel secondsThis;
	public UILabel secondsAllTime;
	public UILabel prismThis;
	public UILabel prismAllTime;
	public UILabel marbleThis;
	public UILabel marbleAllTime;
	
	public UILabel gameMode;
	public UILabel victoryLabel;
	
	public UILabel newHighScore;
	
	public UILabel totalSeconds;	
	
	
	Game game;
	
	/// <summary>
	/// Set only for Timed or Relaxed. In any other mode it stays null, so keys fall back to the
	/// bare stat name, such as "TotalScore".
	/// </summary>
	string suffix;
	// Use this for initialization
	void Awake () {
		// The panel starts hidden. Start runs on its first activation inside ShowEndScreen, after
		// suffix is set.
		gameObject.SetActive(false);
		// Requires a Game component on the parent object.
		game = transform.parent.gameObject.GetComponent<Game>();
	}
	
	void Start () {
		gameMode.text = GameManager.GetModeCommonName() + " mode";
		Debug.Log(suffix + " " + PlayerPrefs.GetInt("TotalScore"+suffix) + " " + PlayerPrefs.GetInt("TotalScore"));
	}
	
	public void ShowEndScreen() {
		if (GameManager.gameMode == GameMode.Timed) {
			suffix = GameMode.Timed.ToString();
		} else if (GameManager.gameMode == GameMode.Relaxed) {
			suffix = GameMode.Relaxed.ToString();
		}
		gameObject.SetActive(true);
		scoreThis.text = game.score.ToString();		
		
		GA.API.Design.NewEvent("TotalScore:" + suffix, game.score);
		
		// The comparison is strict, so tying the best is not a new high score. A missing key
		// always counts as a new best, even for a score of 0.
		if (PlayerPrefs.HasKey("TotalScore"+suffix)) {
			if (PlayerPrefs.GetInt("TotalScore"+suffix) < game.score) {
				NewHighScore();
			} else {
				scoreAllTime.text = PlayerPrefs.GetInt("TotalScore"+suffix).ToString();
				// The new-high-score label is hidden here and shown only by NewHighScore.
				newHighScore.enabled = false;
			}
		} else {
			NewHighScore();
		}
		
		// Victory Label
		if (game.score > 20000) {
			victoryLabel.text = "Incredible Game!";
		}
		else if (game.score > 15000) {
			victoryLabel.text = "Amazing Game!";
		}
		else if (game.score > 10000) {
			victoryLabel.text = "Awesome Game!";
		}
		else if (game.score > 7500) {
			victoryLabel.text = "Exceptional Game!";
		}
		else if (game.score > 4000) {
			victoryLabel.text = "Excellent Game!";
		}
		else if (game.score > 2000) {
			victoryLabel.text = "Super Game!";
		}
		else if (game.score > 1000) {
			victoryLabel.text = "Great Game!";
		}
		else if (game.score > 10) {
			victoryLabel.text = "Good Game!";
		}
		else if (GameManager.gameMode == GameMode.Timed) {
			victoryLabel.text = "Try Again!";
		} 
		else if (GameManager.gameMode == GameMode.Relaxed) {
			victoryLabel.text = "You did that on purpose!";
		}
	
		comboThis.text = game.largestCombo.ToString();
		
		// The value is also appended to the event name, so each combo size gets its own event id.
		GA.API.Design.NewEvent("LargestCombo:" + suffix + ":" + game.largestCombo, game.largestCombo);
		
		if (PlayerPrefs.HasKey("LargestCombo"+suffix)) {
			if (PlayerPrefs.GetInt("LargestCombo"+suffix) < game.largestCombo) {
				NewLargestCombo();
			} else {
				comboAllTime.text = PlayerPrefs.GetInt("LargestCombo"+suffix).ToString();
			}
		} else {
			NewLargestCombo();
		}
		
		if (GameManager.gameMode == GameMode.Timed) {
			totalSeconds.text = "Total Seconds ...";
			// Keeps one decimal by flooring, for example 63.87 shows as 63.8.
			secondsThis.text = ((Mathf.Floor(game.totalSeconds*10))/10).ToString();
			
			GA.API.Design.NewEvent("TotalSeconds:" + suffix, game.totalSeconds);
			
			if (PlayerPrefs.HasKey("TotalSeconds"+suffix)) {
				// The stored best is already floored but the live value is not, so 63.85 beats a
				// stored 63.8 and is saved as 63.8 again.
				if (PlayerPrefs.GetFloat("TotalSeconds"+suffix) < game.totalSeconds) {
					NewTotalSeconds();
				} else {
					secondsAllTime.text = PlayerPrefs.GetFloat("TotalSeconds"+suffix).ToString();
				}
			} else {
				NewTotalSeconds();
			}
		} else if (GameManager.gameMode == GameMode.Relaxed) {
			totalSeconds.text = "Total Turns ..........";
			secondsThis.text = game.totalTurns.ToString();
			
			GA.API.Design.NewEvent("TotalTurns:" + suffix + ":" + game.totalTurns, game.totalTurns);
			
			if (PlayerPrefs.HasKey("TotalTurns"+suffix)) {
				if (PlayerPrefs.GetInt("TotalTurns"+suffix) < game.totalTurns) {
					NewTotalTurns();
				} else {
					secondsAllTime.text = PlayerPrefs.GetInt("TotalTurns"+suffix).ToString();
				}
			} else {
				NewTotalTurns();
			}
		}

		prismThis.text = game.totalPrisms.ToString();
		
		GA.API.Design.NewEvent("TotalPrisms:" + suffix + ":" + game.totalPrisms, game.totalPrisms);
		
		if (PlayerPrefs.HasKey("TotalPrisms"+suffix)) {
			if (PlayerPrefs.GetInt("TotalPrisms"+suffix) < game.totalPrisms) {
				NewTotalPrisms();
			} else {
				prismAllTime.text = PlayerPrefs.GetInt("TotalPrisms"+suffix).ToString();
			}
		} else {
			NewTotalPrisms();
		}
		marbleThis.text = game.totalMarblesDestroyed.ToString();

		GA.API.Design.NewEvent("TotalMarbles:" + suffix + ":" + game.totalMarblesDestroyed, game.totalMarblesDestroyed);
		
		if (PlayerPrefs.HasKey("TotalMarbles"+suffix)) {
			if (PlayerPrefs.GetInt("TotalMarbles"+suffix) < game.totalMarblesDestroyed) {
				NewTotalMarbles();
			} else {
				marbleAllTime.text = PlayerPrefs.GetInt("TotalMarbles"+suffix).ToString();
			}
		} else {
			NewTotalMarbles();
		}
	}
	
	void NewHighScore() {
		scoreAllTime.text = game.score.ToString();
		scoreThis.color = Color.yellow;
		PlayerPrefs.SetInt("TotalScore"+suffix, game.score);
		newHighScore.enabled = true;
	}
	void NewLargestCombo() {
		comboAllTime.text = game.largestCombo.ToString();
		comboThis.color = Color.yellow;
		PlayerPrefs.SetInt("LargestCombo"+suffix, game.largestCombo);	
	}
	void NewTotalSeconds() {
		secondsAllTime.text = ((Mathf.Floor(game.totalSeconds*10))/10).ToString();
		secondsThis.color = Color.yellow;
		PlayerPrefs.SetFloat("TotalSeconds"+suffix, Mathf.Floor(game.totalSeconds*10)/10);	
	}
	void NewTotalTurns() {
		secondsAllTime.text = game.totalTurns.ToString();
		secondsThis.color = Color.yellow;
		PlayerPrefs.SetInt("TotalTurns"+suffix, game.totalTurns);	
	}
	void NewTotalPrisms() {
		prismAllTime.text = game.totalPrisms.ToString();
		// With 0 prisms a first record is still saved but not highlighted.
		if (game.totalPrisms > 0) { // Was going yellow if 0
			prismThis.color = Color.yellow;
		}
		PlayerPrefs.SetInt("TotalPrisms"+suffix, game.totalPrisms);	
	}
	void NewTotalMarbles() {
		marbleAllTime.text = game.totalMarblesDestroyed.ToString();
		marbleThis.color = Color.yellow;
		PlayerPrefs.SetInt("TotalMarbles"+suffix, game.totalMarblesDestroyed);		
	}
}
