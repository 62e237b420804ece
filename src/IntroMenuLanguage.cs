/*
 * On open, pre-selects the saved language's entry; the stored language value is used directly as
 * the selectables index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IntroMenuLanguage : MenuBase
{
    protected override void OnOpen()
    {
        firstObjectSelected = selectables[SaveManager.instance.preferences.language].gameObject;
        base.OnOpen();
    }
}
