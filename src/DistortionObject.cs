/*
 * Shows or hides its object to match PostProcessManager.enableDistortion, at Start and on every
 * OnPostProcess event until it is destroyed.
 */
using UnityEngine;

public class DistortionObject : MonoBehaviour
{
    private void Start()
    {
        PostProcessManager.OnPostProcess += OnPostProcess;
        gameObject.SetActive(PostProcessManager.instance.enableDistortion);
    }

    private void OnDestroy()
    {
        PostProcessManager.OnPostProcess -= OnPostProcess;
    }

    private void OnPostProcess()
    {
        gameObject.SetActive(PostProcessManager.instance.enableDistortion);
    }
}
