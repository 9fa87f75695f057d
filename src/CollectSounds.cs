/*
 * Plays a one-shot collect sound through this object's AudioSource, chosen by the tag of the
 * collected object.
 */
using UnityEngine;

public class CollectSounds : MonoBehaviour {
    public AudioClip coin;
    public AudioClip bonusCoin;
    public AudioClip champagne;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Each tag is checked on its own; any other tag plays nothing.
    /// </summary>
    public void CoinCollect(GameObject other)
    {
        if (other.gameObject.tag == "coin")
        {
            GetComponent<AudioSource>().PlayOneShot(coin);
        }

        if (other.gameObject.tag == "bonuscoin")
        {
            GetComponent<AudioSource>().PlayOneShot(bonusCoin);
        }

        if (other.gameObject.tag == "champers")
        {
            GetComponent<AudioSource>().PlayOneShot(champagne);
        }
    }
}
