/*
 * Applies frameRate as Unity's target frame rate each time the component is enabled.
 */
using UnityEngine;

public class ForceFrameRate : MonoBehaviour
{
    public int frameRate = 60;

    private void OnEnable() {

        Application.targetFrameRate = frameRate;
    }
}
