using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


[RequireComponent(typeof(Button))]
public class RecalibrateButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Control control = GameObject.FindObjectOfType<Control>();

		Button button = GetComponent<Button>();

		// Assumes a Control exists when this starts; otherwise adding the listener fails.
		button.onClick.AddListener(control.Recalibrate);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
