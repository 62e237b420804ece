/*
 * Tests dynamic music. Awake starts a two-clip track. D toggles a two-second crossfade between its
 * layers 1 and 0, and S toggles between the two-clip track and a single boss clip, using
 * half-second fades.
 */
using UnityEngine;

public class DynamicMusicTest : MonoBehaviour
{
    public SoundManager soundManager;
    public AudioClip dynamicClip1;
    public AudioClip dynamicClip2;
    public AudioClip bossClip;

    /// <summary>
    /// Both flags start true, matching the setup made in Awake.
    /// </summary>
    bool stat1 = true;
    bool stat2 = true;

    private void Awake()
    {
        soundManager.ChangeMusic(dynamicClip1, dynamicClip2, 0f, 0.5f);
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.D))
        {
            stat2 = !stat2;
            if(stat2)
            {
                soundManager.dynamicMusicPlayer.CrossFade(2f, 1);
            }
            else
            {
                soundManager.dynamicMusicPlayer.CrossFade(2f, 0);
            }
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            stat1 = !stat1;
            if (stat1)
            {
                soundManager.ChangeMusic(dynamicClip1, dynamicClip2, 0.5f, 0.5f);
            }
            else
            {
                soundManager.ChangeMusic(bossClip, null, 0.5f, 0.5f);
            }
        }
    }
}
