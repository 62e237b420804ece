using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Mandatory for Toggles, because Select callback handles focus changements but not click actions as Toggles does
/// </summary>
public class ToggleSound : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    private Toggle toggle;
    [SerializeField]
    private SoundData clickSoundOn;
    [SerializeField]
    private SoundData clickSoundOff;
    [SerializeField]
    private SoundData selectSound;

    void Awake()
    {
        toggle.onValueChanged.AddListener(OnValueChanged);
    }
    
    public void OnValueChanged(bool b)
    {
        if(b)
        {
            SoundPlayer.instance.PlaySound(clickSoundOn);
        }
        else
        {
            SoundPlayer.instance.PlaySound(clickSoundOff);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        SoundPlayer.instance.PlaySound(selectSound);
    }
}
