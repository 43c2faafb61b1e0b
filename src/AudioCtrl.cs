using UnityEngine;

/// <summary>
/// Plays the game's sound effects.
/// </summary>
public class AudioCtrl : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip winClip;
    public AudioClip appleLevelupClip;

    private static AudioCtrl instance;

    /// <summary>
    /// The AudioCtrl object under the scene root, found on first use.
    /// </summary>
    public static AudioCtrl GetInstance()
    {
        if (instance == null)
        {
            instance = GameMain.GetInstance().transform.Find("AudioCtrl").GetComponent<AudioCtrl>();
        }
        return instance;
    }

    public void PlayWinAudio()
    {
        audioSource.PlayOneShot(winClip);
    }

    public void PlayAppleLevelupAudio()
    {
        audioSource.PlayOneShot(appleLevelupClip);
    }
}
