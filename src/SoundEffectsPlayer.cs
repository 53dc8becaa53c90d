/*
 * Plays combo and prism sounds on two AudioSources added in Awake; the prism explosion and shift
 * share one source, so starting one cuts off the other.
 */
using UnityEngine;

public class SoundEffectsPlayer : MonoBehaviour {
    private AudioSource comboSource;
    public AudioClip[] incrementCombo = new AudioClip[6];
    public AudioClip[] largeCombo = new AudioClip[3];

    public AudioClip prismExplosion;
    public AudioClip prismShift;
    private AudioSource prismExplosionSource;

	// Use this for initialization
	void Awake () {
        comboSource = gameObject.AddComponent<AudioSource>();
        prismExplosionSource = gameObject.AddComponent<AudioSource>();
	}
	
	void Start () {

	}

    void Update () {
	
	}

    /// <summary>
    /// Resets pitch to 1, then picks a clip by combo size. Sizes 1 and 2 reuse the first increment
    /// clip at lower pitch, and 3 to 8 map to incrementCombo[0..5]. Sizes 9-11, 12-16 and 17 or
    /// more use the three large clips. ChainReaction always passes at least 1.
    /// </summary>
    public void PlayComboEffect(int c) {
        comboSource.pitch = 1;
        if (c == 1) {
            comboSource.clip = incrementCombo[0];
            comboSource.pitch = 0.66f;
        }
        else if (c == 2) {
            comboSource.clip = incrementCombo[0];
            comboSource.pitch = 0.75f;

        }
        else if (c<= 8) {
            comboSource.clip = incrementCombo[c - 3];
        }
        else if (c<= 11) {
            comboSource.clip = largeCombo[0];
        }
        else if (c<= 16) {
            comboSource.clip = largeCombo[1];
        }
        else {
            comboSource.clip = largeCombo[2];

        }
        comboSource.Play();
    }

    public void PlayPrismExplosion() {
        prismExplosionSource.clip = prismExplosion;
        prismExplosionSource.Play();
    }

    public void PlayPrismShift() {
        prismExplosionSource.clip = prismShift;
        prismExplosionSource.Play();
    }
}
