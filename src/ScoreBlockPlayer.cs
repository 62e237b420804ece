/*
 * Per-player score panel that adds a deaths count, tints its graphics with the player's colour and
 * shows the ship of the player's current weapon. Values equal to the best in the final score data
 * are drawn in bestColor. The count-up plays score, kills, then deaths one after another.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreBlockPlayer : ScoreBlockBase
{
    [Header("Additional Params")]

    [SerializeField]
    protected TextMeshProUGUI deathsText = default;
    [SerializeField]
    protected Image playerShipImage = default;
    [SerializeField]
    protected Graphic[] coloredText = default;
    [SerializeField]
    protected Graphic[] coloredGraphics = default;

    [SerializeField]
    protected Color bestColor = default;

    protected int deaths = default;

    public override void Initialize()
    {
        base.Initialize();

        deathsText.text = zero;
        deathsText.gameObject.SetActive(false);
    }

    public void InitializePlayerParameters(int index)
    {
        // Puts this panel at position index among its parent's children, so panels line up by
        // player.
        trsf.SetSiblingIndex(index);
        Color color = MainManager.instance.playersColors.colors[index];
        // Text graphics get the player colour at half opacity; other graphics get it as stored.
        Color semiTransparentColor = new Color(color.r, color.g, color.b, 0.5f);

        for (int i = 0; i < coloredText.Length; i++)
        {
            coloredText[i].color = semiTransparentColor;
        }

        for (int i = 0; i < coloredGraphics.Length; i++)
        {
            coloredGraphics[i].color = color;
        }
    }

    public override void SetupValues(int index)
    {
        ScoreManager scoreManager = GameManager.instance.scoreManager;
        ScoreManager.FinalScoreDatas finalDatas = scoreManager.GetFinalScoreDatas();

        score = scoreManager.scores[index];
        kills = scoreManager.kills[index];
        deaths = scoreManager.deaths[index];

        // Every player whose value equals the best gets bestColor, so ties are all highlighted.
        // This must run before PlayAnimationCoroutine, whose flash starts from the text's current
        // colour and restores it.
        if (score == finalDatas.bestScore)
        {
            scoreText.color = bestColor;
        }

        if(kills == finalDatas.bestKills)
        {
            killsText.color = bestColor;
        }

        if(deaths == finalDatas.bestDeaths)
        {
            deathsText.color = bestColor;
        }
    }

    public void SetShipSprite(int index)
    {
        int currentWeapon = GameManager.instance.playersManager.players[index].currentWeaponIndex;
        // The player's current weapon index picks the data whose sprite and UI material are shown.
        PlayerWeaponData data = MainManager.instance.playerWeaponDatas[currentWeapon];
        playerShipImage.sprite = data.sprite;
        playerShipImage.material = data.uiMaterial;
        // Sets the darken property to 1 on the material just taken from the weapon data.
        playerShipImage.material.SetFloat(darkenID, 1);
    }

    public override IEnumerator PlayAnimationCoroutine()
    {
        StartCoroutine(AnimateTextColorAndSoundCoroutine(scoreText, animateScoreTextDuration));
        yield return StartCoroutine(AnimateScoreTextCoroutine(scoreText, score, animateScoreTextDuration));

        StartCoroutine(AnimateTextColorAndSoundCoroutine(killsText, animateTextDuration));
        yield return StartCoroutine(AnimateTextCoroutine(killsText, kills, animateTextDuration));

        StartCoroutine(AnimateTextColorAndSoundCoroutine(deathsText, animateTextDuration));
        yield return StartCoroutine(AnimateTextCoroutine(deathsText, deaths, animateTextDuration));
    }
}
