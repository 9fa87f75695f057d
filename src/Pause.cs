/*
 * Wires the pause UI at Start by finding the PauseMenu and ConfirmMenu objects and their buttons
 * by name, attaching listeners, then hiding both menus. Pausing is delegated to GameFlow, and the
 * pause menu is shown to match flow.paused. Music volume is stored in PlayerPrefs under "musicVol"
 * (default 1) and passed to PlayMusic when one exists. Quit opens a confirmation menu, whose Yes
 * button loads the title through GameFlow.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour
{
    private GameObject pauseMenu;
    private GameObject confirmMenu;

    GameFlow flow;
	private Slider musicVol;
	private PlayMusic music;

    // Use this for initialization
    void Start()
    {
		music = FindObjectOfType<PlayMusic>();
		flow = FindObjectOfType<GameFlow>();
        Button btn = gameObject.GetComponent<Button>();
        if (btn != null)
        {
            // Only listeners added from script are cleared; ones set in the Inspector still fire.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(TogglePause);
        }

        pauseMenu = GameObject.Find("PauseMenu");
        confirmMenu = GameObject.Find("ConfirmMenu");

        if (pauseMenu != null)
        {
            GameObject obj = GameObject.Find("Resume");
            btn = obj.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(TogglePause);
			
			
			
			obj = GameObject.Find("MusicVolume");
			musicVol = obj.GetComponent<Slider>();
			musicVol.minValue = 0f;
			musicVol.maxValue = 1f;
			float defaultVolume = PlayerPrefs.GetFloat("musicVol", 1.0f);
			musicVol.value = defaultVolume;
			if (music) {
				music.volume = defaultVolume;
			}
			musicVol.onValueChanged.AddListener(OnMusicSliderChanged);

            string quitName = "Quit";
            string quitNameOnConsole = "Quit (1)";
            string workingQuit = quitName;
            // Desktop and WebGL players keep "Quit (1)" and hide "Quit" and "Recalibrate"; other
            // platforms hide "Quit (1)". Either way the remaining button gets OnQuitPressed.
            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.WebGLPlayer)
            {
                workingQuit = quitNameOnConsole;
                GameObject.Find(quitName).SetActive(false);
                GameObject.Find("Recalibrate").SetActive(false);
            }
            else
                GameObject.Find(quitNameOnConsole).SetActive(false);
            obj = GameObject.Find(workingQuit);
            btn = obj.GetComponent<Button>();
            btn.onClick.AddListener(OnQuitPressed);

            // Hidden only after its children are looked up, because GameObject.Find skips inactive
            // objects.
            pauseMenu.SetActive(false);
        }


        if (confirmMenu != null)
        {
            GameObject obj = GameObject.Find("QuitConfirmYes");
            btn = obj.GetComponent<Button>();
            btn.onClick.AddListener(OnConfirmQuit);
            obj = GameObject.Find("QuitConfirmNo");
            btn = obj.GetComponent<Button>();
            btn.onClick.AddListener(OnCancelQuit);

            confirmMenu.SetActive(false);
        }
    }

	public void OnMusicSliderChanged(float value) {
		PlayerPrefs.SetFloat ("musicVol", value);
		musicVol.value = value;
		if (music) {
			music.volume = value;
		}
	}

    public void OnQuitPressed()
    {
        confirmMenu.SetActive(true);
    }

    public void OnConfirmQuit()
    {
        flow.LoadTitle();
    }

    public void OnCancelQuit()
    {
        confirmMenu.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    { 
        if (flow.paused)
        {
        }
    }

    public void TogglePause()
    {
        flow.TogglePause();
        // Reads paused after the toggle, so the menu follows GameFlow's resulting state.
        pauseMenu.SetActive(flow.paused);
    }
}
