/*
 * On editor, desktop and WebGL builds, hides the Brake button and the Pause button's image. Other
 * platforms leave both as they are.
 */
using UnityEngine;

public class HideButtonsForKeyControls : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		RuntimePlatform platform = Application.platform;

		if (platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.LinuxPlayer || platform == RuntimePlatform.WebGLPlayer)
		{
			// hide brake and pause
			transform.FindChild("Brake").gameObject.SetActive(false);
			// Only the Image is disabled; the Pause object stays active.
			transform.FindChild("Pause").gameObject.GetComponent<UnityEngine.UI.Image>().enabled = false;
		}
		
	}
	
	void Update ()
	{
	
	}
}
