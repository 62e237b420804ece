/*
 * Plays clickSound when the assigned Button is clicked and selectSound when the EventSystem
 * selects this object, both through the shared SoundPlayer instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSound : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private SoundData clickSound;
    [SerializeField]
    private SoundData selectSound;

    void Awake()
    {
        // The click listener is added once here and is never removed.
        button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        SoundPlayer.instance.PlaySound(clickSound);
    }

    public void OnSelect(BaseEventData eventData)
    {
        SoundPlayer.instance.PlaySound(selectSound);
    }
}
