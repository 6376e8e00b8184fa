using UnityEngine;

/// <summary>
/// Plays one music clip from the list on scene start.
/// </summary>
public class TrackManager : MonoBehaviour
{
    public AudioSource audioSrc;
    public AudioClip[] tracks;

    private int _currentTrack;

    // Start is called before the first frame update
    void Start()
    {
        // _currentTrack is never set, so the first clip always plays; tracks must not be empty.
        audioSrc.clip = tracks[_currentTrack];
        audioSrc.Play();
    }

}
