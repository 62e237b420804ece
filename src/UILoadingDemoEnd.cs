/*
 * Loading screen that, once loading reaches 0.9, holds activation back. It hides the bar, shows a
 * press-any-button prompt and waits for input, then runs the base activation with no extra wait.
 */
using System.Collections;
using UnityEngine;

public class UILoadingDemoEnd : UILoadingBase
{
    [SerializeField] private GameObject pressAnyButton;

    protected override IEnumerator ActivateSceneCoroutine(AsyncOperation asyncOperation, float waitDuration)
    {
        if (waitDuration > 0f)
            yield return new WaitForSecondsRealtime(waitDuration);

        loadingBar.gameObject.SetActive(false);

        pressAnyButton.SetActive(true);

        yield return new WaitForAnyButton();

        yield return StartCoroutine(base.ActivateSceneCoroutine(asyncOperation, 0f));
    }
}
