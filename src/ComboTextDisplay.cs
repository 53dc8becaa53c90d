/*
 * Shows a floating "N COMBO" label that starts hidden. Each FloatLabel coroutine resets the label,
 * shows it at once, drifts it up 20 units over 0.7 seconds and starts a half-second fade after 0.5
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class ComboTextDisplay : MonoBehaviour {

	public UILabel label;

	// Use this for initialization
	void Start () {	
		TweenAlpha.Begin(label.gameObject, 0,0);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public IEnumerator FloatLabel(int i) {
		label.fontSize = 24;
		label.color = Color.white;
		label.gameObject.transform.localPosition = Vector3.zero;
		label.text = i + " COMBO";
		if (i >= 9) {
			label.text += "!!!";
			// Only combos of 9 or more are enlarged, for example 9 gives 34, and sizes cap at 48
			// from 23 up.
			label.fontSize = Mathf.Clamp(i+25, 20, 48);
		}
		TweenAlpha.Begin(label.gameObject, 0, 1);
		iTween.MoveTo(label.gameObject, iTween.Hash("islocal", true, "position", new Vector3(0, 20, 0), "easetype", "linear", "time", 0.7f));
		yield return new WaitForSeconds(0.5f);
		TweenAlpha.Begin(label.gameObject, 0.5f, 0);
	}
}
