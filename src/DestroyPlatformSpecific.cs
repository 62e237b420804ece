/*
 * Removes its GameObject at Awake when destroyIfOther is set; destroyIfMobile and destroyIfWebgl
 * are not read here.
 */
using UnityEngine;

public class DestroyPlatformSpecific : MonoBehaviour
{
    [SerializeField]
    private bool destroyIfMobile;
    [SerializeField]
    private bool destroyIfWebgl;
    [SerializeField]
    private bool destroyIfOther;

    private void Awake()
    {
        if (destroyIfOther == true)
        {
            Destroy(gameObject);
        }
    }
}
