/*
 * Plays selectSound through SoundPlayer whenever the EventSystem selects this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectableSound : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    private SoundData selectSound;

    public void OnSelect(BaseEventData eventData)
    {
        SoundPlayer.instance.PlaySound(selectSound);
    }
}
