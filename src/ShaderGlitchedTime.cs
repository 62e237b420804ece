/*
 * Writes two random values into the global shader vector _GlitchedTime every glitchedTimeFrequency
 * seconds of scaled time, in edit mode as well. The wait object is built once in Awake, so
 * changing the frequency afterwards has no effect until Awake runs again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ShaderGlitchedTime : MonoBehaviour
{
    [SerializeField]
    private float       glitchedTimeFrequency = 0.05f;

    private int         glitchedTimeProperty;
    private WaitForSeconds wait;

    private void Awake()
    {
        glitchedTimeProperty = Shader.PropertyToID("_GlitchedTime");
        wait = new WaitForSeconds(glitchedTimeFrequency);
    }

    private void OnEnable()
    {
        StartCoroutine(SetGlitchedTimeCoroutine());
    }

    private IEnumerator SetGlitchedTimeCoroutine()
    {
        while (true)
        {
            Shader.SetGlobalVector(glitchedTimeProperty, new Vector4(Random.value, Random.value, 0, 0));

            yield return wait;
        }
    }

}
