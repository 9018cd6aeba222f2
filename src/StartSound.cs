/*
 * On start, loads the menu music from Resources and sets it as background music.
 */
using UnityEngine;

public class StartSound : MonoBehaviour
{
    void Start()
    {
        AudioManager.Instance.ChangeBGM(Resources.Load<AudioClip>("Audio/BGM/MenuMusicFinal"));
    }
}
