using UnityEngine;

public class Setup : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Bootstrap scene: it jumps straight to build index 1.
        Application.LoadLevel(1);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
