/*
 * Destroys its own GameObject at Awake each time, without checking any condition.
 */
using UnityEngine;

public class EnableOnlyForCheat : MonoBehaviour
{
    private void Awake()
    {
        Destroy(gameObject);
    }
}
