/*
 * Starts the delayed area blast each time the object is enabled, crediting the owner field.
 */
using UnityEngine;

public class AoeDamagesAutomatic : AoeDamages
{
    void OnEnable()
    {
        StartCoroutine(AoeCoroutine(owner));
    }

}
