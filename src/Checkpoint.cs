using UnityEngine;

public class Checkpoint : MonoBehaviour 
{
    public bool isCurrentCheckpoint;
    public Texture2D down;
    public Texture2D up;
    public AudioClip fanfare;

    /// <summary>
    /// Only used by CompareByDistance; zero when no "Start" object exists.
    /// </summary>
    float distanceToStart = 0; //in case i want to sort my checkpoints by distance to the start

    float musicTime=0 ;//the music time when the checkpoint is first hit. save and overwrite it if a new checkpoint is found further down the line
    Material mat;
    public GameObject respawnPoint;
    public float dropHeight=4f; //how much above the floor is the spawnpoint

    void Awake()
    {
        Debug.Log("Checkpoint awake");
        // Throws if the checkpoint lacks a child named "RespawnPoint".
        respawnPoint = transform.FindChild("RespawnPoint").gameObject;
    }

	void Start () 
    {
        isCurrentCheckpoint = false;
        MeshRenderer mr = GetComponent<MeshRenderer>();
        // Accessing material makes a per-object copy, so the texture swap touches only this
        // checkpoint.
        if (mr != null)
            mat = mr.material;

        GameObject start = GameObject.Find("Start");
        if (start != null)
            distanceToStart = Vector3.Distance(start.transform.position , transform.position);
        else
            distanceToStart = 0;

        
	}

    void Update()
    {
        if(mat!=null && down != null && up != null)
        {
            if(isCurrentCheckpoint == true)
            {
                mat.mainTexture = up;
            }
            else
            {
                mat.mainTexture = down;
            }

        }
    }

    public void OnTriggerEnter(Collider hit)
    {
        if(hit.gameObject.name == "Ball")
        {
            // Re-entering the current checkpoint does not refresh the saved music time.
            if(isCurrentCheckpoint == false)
            {
                SetCurrentCheckpoint();
            }
        }
    }

    public void SetCurrentCheckpoint()
    {
        //turn the other checkpoints off
        Checkpoint [] checkpoints = FindObjectsOfType<Checkpoint>();
        // Clears every checkpoint, including this one, before marking it current, so only one is
        // current.
        foreach(Checkpoint check in checkpoints)
        {
            check.isCurrentCheckpoint = false;
        }

        //play the thing for the nifty bonus
        GetComponent<AudioSource>().PlayOneShot(fanfare);
        PlayMusic music = Camera.main.gameObject.GetComponent<PlayMusic>();
        
        // The music position at activation is stored so a respawn resumes the music from here.
        musicTime = music.GetComponent<AudioSource>().time;

        

        isCurrentCheckpoint = true;


    }

    public void OnCheckpointReset()
    {
        ResetMusic();
    }

    public void ResetMusic()
    {
        PlayMusic music = Camera.main.gameObject.GetComponent<PlayMusic>();
        // Rewinds the music to when this checkpoint was reached; zero if it never was.
        music.GetComponent<AudioSource>().time=musicTime;
    }

    public static int CompareByDistance(Checkpoint c1 , Checkpoint c2)
    {
        // Ascending order of distance from the "Start" object, for use with a sort.
        return c1.distanceToStart.CompareTo(c2.distanceToStart);
    }


}
