/*
 * Sound testing panel. For each SoundData, Awake builds a play button, a forced-pitch play button,
 * a name label, a volume label and a volume slider, placing each under its own root so the columns
 * line up by index. Slider changes write the rounded volume straight back into the SoundData.
 * Update replays the last played sound while Space is held and stops all sounds while S is held.
 * The music methods cycle through the musics array via the sound manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This script is usefull to test sounds quickly, instantiating buttons and slidebars corresponding to provided SoundDatas allowing to test them whith different volumes on the fly
/// </summary>
public class SoundMixTool : MonoBehaviour
{
    [SerializeField]
    private SoundData[] soundDatas;

    [SerializeField]
    private AudioClip[] musics;

    [SerializeField]
    private GameObject playButtonGameObject;

    [SerializeField]
    private GameObject playButtonsForcedPitchGameObject;

    [SerializeField]
    private GameObject volumeSliderGameObject;

    [SerializeField]
    private GameObject textGameObject;

    [SerializeField]
    private RectTransform namesTextRoot;

    [SerializeField]
    private RectTransform playButtonRoot;

    [SerializeField]
    private RectTransform playButtonsForcedPitchRoot;

    [SerializeField]
    private RectTransform volumeSlidersRoot;

    [SerializeField]
    private RectTransform volumesTextRoot;

    [SerializeField]
    private int sliderPrecision;

    [SerializeField]
    private float soundRepeatDelay;

    [SerializeField]
    private float forcedPitch;

    Button[] playButtons;
    Button[] playButtonsForcedPitch;
    Slider[] volumesSliders;
    TextMeshProUGUI[] namesTexts;
    TextMeshProUGUI[] volumesTexts;

    int currentMusic = 0;
    int currentSound = 0;
    float timer = 0f;

    void Awake()
    {
        int length = soundDatas.Length;
        Debug.Log(length);
        playButtons = new Button[length];
        playButtonsForcedPitch = new Button[length];
        volumesSliders = new Slider[length];
        namesTexts = new TextMeshProUGUI[length];
        volumesTexts = new TextMeshProUGUI[length];

        for(int i = 0; i < length; ++i)
        {
            // A for-loop variable is one variable shared by all iterations, so lambdas capturing i
            // would all see its final value. This per-iteration copy gives each button and slider
            // its own index.
            int index = i;
            playButtons[i] = GameObject.Instantiate(playButtonGameObject, playButtonRoot).GetComponent<Button>();
            playButtons[i].onClick.AddListener(delegate  { PlaySound(index); }); // on ne peux pas utiliser i

            playButtonsForcedPitch[i] = GameObject.Instantiate(playButtonsForcedPitchGameObject, playButtonsForcedPitchRoot).GetComponent<Button>();
            playButtonsForcedPitch[i].onClick.AddListener(delegate { PlaySoundForcedPitch(index); }); // on ne peux pas utiliser i

            namesTexts[i] = GameObject.Instantiate(textGameObject, namesTextRoot).GetComponent<TextMeshProUGUI>();
            namesTexts[i].text = soundDatas[i].name;

            volumesTexts[i] = GameObject.Instantiate(textGameObject, volumesTextRoot).GetComponent<TextMeshProUGUI>();
            volumesTexts[i].text = soundDatas[i].volume.ToString();

            volumesSliders[i] = GameObject.Instantiate(volumeSliderGameObject, volumeSlidersRoot).GetComponent<Slider>();
            volumesSliders[i].value = soundDatas[i].volume;
            // The delegate ignores the slider's new value, and SetSoundVolume reads it back from
            // volumesSliders by index.
            volumesSliders[i].onValueChanged.AddListener(delegate { SetSoundVolume(index); });
        }
    }

    void Start()
    {
        MainManager.instance.soundManager.EnableTestMode();
    }

    private void Update()
    {
        // Holding Space replays soundDatas[currentSound] at most once per soundRepeatDelay.
        // Because timer starts at 0, the first replay waits until more than that delay has passed.
        if (timer > soundRepeatDelay && Input.GetKey(KeyCode.Space))
        {
            timer = 0f;
            SoundPlayer.instance.PlaySound(soundDatas[currentSound]);
        }
        timer += Time.deltaTime;
        // GetKey, not GetKeyDown, is used here, so StopSound is called every frame while S is
        // held.
        if (Input.GetKey(KeyCode.S))
        {
            StopSound();
        }
    }

    public void NextMusic()
    {
        currentMusic++;
        // Adding the length before the modulo keeps the index non-negative, since C# % keeps the
        // sign of the dividend. With 3 musics, 2 becomes 0 here and 0 becomes 2 in PreviousMusic.
        currentMusic = (currentMusic + musics.Length) % musics.Length;
        Debug.Log(currentMusic);
        MainManager.instance.soundManager.ChangeMusic(musics[currentMusic], null, 0.1f, 0.1f);
    }

    public void PreviousMusic()
    {
        currentMusic--;
        currentMusic = (currentMusic + musics.Length) % musics.Length;
        Debug.Log(currentMusic);
        MainManager.instance.soundManager.ChangeMusic(musics[currentMusic], null, 0.1f, 0.1f);
    }

    public void StopMusic()
    {
        MainManager.instance.soundManager.ChangeMusic(null, null, 0.1f, 0.1f);
    }

    public void PlayMusic()
    {
        MainManager.instance.soundManager.ChangeMusic(musics[currentMusic], null, 0.1f, 0.1f);
    }

    /// <summary>
    /// The button calls this function
    /// </summary>
    /// <param name="index"></param>
    public void PlaySound(int index)
    {
        // Remembering the index makes Space replay this sound from Update.
        currentSound = index;
        SoundPlayer.instance.PlaySound(soundDatas[index]);
    }

    /// <summary>
    /// The button calls this function
    /// </summary>
    /// <param name="index"></param>
    public void PlaySoundForcedPitch(int index)
    {
        currentSound = index;
        SoundPlayer.instance.PlaySoundAndOverridePitch(soundDatas[index], forcedPitch);
    }

    public void StopSound()
    {
        SoundPlayer.instance.StopAllSounds();
    }

    /// <summary>
    /// The slide calls this function
    /// </summary>
    /// <param name="index"></param>
    public void SetSoundVolume(int index)
    {
        // This rounds the slider value to steps of 1/sliderPrecision. For example, with a
        // precision of 10, a value of 0.437 gives RoundToInt(4.37) = 4, which becomes 0.4. A
        // precision of zero or less keeps the raw value.
        if (sliderPrecision > 0)
        {
            var tempVolume = volumesSliders[index].value;
            tempVolume = Mathf.RoundToInt((volumesSliders[index].value) * sliderPrecision) / ((float)sliderPrecision);
            // Writing the rounded value back also moves the slider handle onto the step.
            volumesSliders[index].value = tempVolume; // this is still needed on top of the Mathf.Round
        }
        soundDatas[index].volume = volumesSliders[index].value;
        volumesTexts[index].text = soundDatas[index].volume.ToString();
    }
}
