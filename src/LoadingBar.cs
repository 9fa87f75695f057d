using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Without a GameFlow instance the text and load are both skipped.
        if (GameFlow.instance != null)
        {
            Text obj = GameObject.Find("Text").GetComponent<Text>();
            // Defaults to 0 when no "Level" key has been saved.
            obj.text = "LOADING LEVEL " + PlayerPrefs.GetInt("Level");
            GameFlow.instance.LoadLevelFinal();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
