using UnityEngine;

/// <summary>
/// Loops the camera's music at volume x fadevolume (the fade when a life is lost) x GameFlow's
/// musicVolume (the fade when paused).
/// </summary>
public class PlayMusic : MonoBehaviour {

	public float volume = 1f;
	public float fadevolume = 1f;

	private AudioSource source;

	// Use this for initialization
	void Start () {
		source = GetComponent<AudioSource>();
		source.loop = true;
		source.Play();
	}
	
	// Update is called once per frame
	void Update () {
		float pauseFade = 1f;
		if (GameFlow.instance != null) {
			pauseFade = GameFlow.instance.musicVolume;
		}
		source.volume = volume * fadevolume * pauseFade;
	}
}
