/*
 * Level loading screen that reveals the current level's title image, then a half-alpha info text
 * with the level's sound, then fades in the bar. It fades each element on its own instead of
 * fading the whole elements group. Awake replaces the base setup: it keeps the group fully visible
 * and hides each element individually.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILoadingLevel : UILoadingBase
{
    [SerializeField] private Sprite[] levelTitleSprites;

    [SerializeField] private SoundData[] levelTitleSounds;

    [SerializeField] private Image levelTitle;
    [SerializeField] private TextMeshProUGUI levelTitleInfos;

    protected override void Awake()
    {
        levelTitle.color = new Color(1, 1, 1, 0);

        loadingBar.color = new Color(0, 1, 1, 0);
        Color color = levelTitleInfos.color;
        color.a = 0;
        levelTitleInfos.color = color;

        elementsCanvasGroup.alpha = 1;
    }

    protected override IEnumerator DisplayElementsCoroutine()
    {
        // The same index picks both the sprite and the sound, so both arrays need an entry for
        // every level index.
        int index = MainManager.GetCurrentLevelIndex();

        levelTitle.sprite = levelTitleSprites[index];

        Color color = levelTitleInfos.color;
        color.a = 0;
        levelTitleInfos.color = color;

        // After this half-second pause, the title, info text and bar fade in one after another,
        // each over displayElementsDuration, followed by a one-second hold.
        yield return new WaitForSecondsRealtime(0.5f);

        for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / displayElementsDuration)
        {
            levelTitle.color = new Color(1, 1, 1, t);
            yield return null;
        }

        levelTitle.color = new Color(1, 1, 1, 1);

        for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / displayElementsDuration)
        {
            color = levelTitleInfos.color;
            // The info text tops out at half alpha, e.g. t 0.6 gives alpha 0.3.
            color.a = t * 0.5f;
            levelTitleInfos.color = color;
            yield return null;
        }

        color = levelTitleInfos.color;
        color.a = 0.5f;
        levelTitleInfos.color = color;

        SoundPlayer.instance.PlaySound(levelTitleSounds[index]);

        for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / displayElementsDuration)
        {
            loadingBar.color = new Color(0, 1, 1, t);
            yield return null;
        }

        loadingBar.color = new Color(0, 1, 1, 1f);

        yield return new WaitForSecondsRealtime(1f);
    }
}
