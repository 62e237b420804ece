/*
 * Ties the difficulty info panel to this menu: enabled before the base OnOpen runs, disabled
 * before the base Close runs.
 */
using TMPro;
using UnityEngine;

public class IntroMenuDifficulty : MenuBase
{
    [SerializeField]
    private DifficultyInfo difficultyInfo;

    protected override void OnOpen()
    {
        difficultyInfo.Enable();
        base.OnOpen();
    }

    public override void Close(bool animate)
    {
        difficultyInfo.Disable();
        base.Close(animate);
    }
}
