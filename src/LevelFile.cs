/*
 * Acts as a clickable level tab that raises a static event with its level index set in the
 * Inspector; the click sound plays only when a handler is subscribed, e.g. while the leaderboard
 * menu is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelFile : MonoBehaviour, IPointerClickHandler
{
    public delegate void LevelFileClick(int index);
    public static event LevelFileClick OnLevelFileClick;

    public Image image;

    [SerializeField]
    private int levelIndex;

    [SerializeField]
    private SoundData clickSound;

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        if (OnLevelFileClick != null)
        {
            OnLevelFileClick(levelIndex);
            SoundPlayer.instance.PlaySound(clickSound);
        }
    }
}
