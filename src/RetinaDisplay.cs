using UnityEngine;

public class RetinaDisplay : MonoBehaviour
{
	public Camera guiCamera;
	
	private void Awake()
	{
		if (guiCamera == null)
		{
			guiCamera = gameObject.GetComponent<Camera>();
		}
	}
	// Use this for initialization
	void Start ()
	{
		// On screens wider than 1800 pixels, halve the GUI camera size so the UI keeps its
		// apparent scale.
		if (Screen.width > 1800)
		{
			guiCamera.orthographicSize = 0.5f;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
