/*
 * Blinks a saving label while SaveManager reports a save. OnSave(false) restarts the blink
 * coroutine, and OnSave(true) only sets a flag; the coroutine then blinks six more times and hides
 * the label. The handler is subscribed from OnEnable to OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISaveFeedBack : MonoBehaviour
{
    [SerializeField]
    private GameObject savingTextGameObject = null;

    Coroutine saveFeedBackCoroutine;

    bool endFeedback;
    bool active;

    private void OnEnable()
    {
        active = false;
        savingTextGameObject.SetActive(active);
        SaveManager.OnSave += OnSave;
    }
    
    private void OnDisable()
    {
        saveFeedBackCoroutine = null;
        SaveManager.OnSave -= OnSave;
    }

    private void OnSave(bool finish)
    {
        if (!finish)
        {
            // A new save start stops the running blink, so only one coroutine toggles the label.
            if (saveFeedBackCoroutine != null)
            {
                StopCoroutine(saveFeedBackCoroutine);
            }
            endFeedback = false;
            saveFeedBackCoroutine = StartCoroutine(SaveFeedBackCoroutine());
        }
        else
        {
            endFeedback = true;
        }
    }

    private System.Collections.IEnumerator SaveFeedBackCoroutine()
    {
        active = false;
        float value;
        while (!endFeedback)
        {
            active = !active;
            savingTextGameObject.SetActive(active);
            value = 0f;
            while (value < 1f)
            {
                yield return null;
                value += Time.unscaledDeltaTime * 4f;
            }
        }

        // Each toggle lasts about 0.25 s of unscaled time, so the six closing toggles take about
        // 1.5 s; afterwards the label is forced off whatever its state.
        for (int i = 0; i < 6; i++)
        {
            active = !active;
            savingTextGameObject.SetActive(active);
            value = 0f;
            while (value < 1f)
            {
                yield return null;
                value += Time.unscaledDeltaTime * 4f;
            }
        }

        active = false;
        savingTextGameObject.SetActive(active);
        saveFeedBackCoroutine = null;
    }
}
