/*
 * Damage target for weapon tests. Hit adds incoming damage to a running total shown in
 * resultDisplay and briefly flashes the sprites. Once no counted hit arrives for resetDelay
 * seconds, Update clears the total and shows 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WeaponDamageTester : MonoBehaviour, IDamageable
{
    [SerializeField]
    private Text resultDisplay;

    [SerializeField]
    private float resetDelay;

    [SerializeField]
    private SpriteRenderer[] spriteRenderers;

    [SerializeField]
    private bool checkOnlyOverClocked;


    public int totalDamages;
    float timer;
    float totalDuration;

    Coroutine hitCoroutine;

    private void OnEnable()
    {
        totalDamages = 0;
        timer = 0f;
        totalDuration = 0;
    }

    void Update()
    {
        // Each counted hit sets timer back to 0, so the total keeps growing across hits spaced
        // less than resetDelay apart.
        if(timer < resetDelay)
        {
            timer += Time.deltaTime;
            totalDuration += Time.deltaTime;
        }
        else
        {
            totalDamages = 0;
            totalDuration = 0;
            resultDisplay.text = 0.ToString();
        }
    }

    public void Hit(int damages, HitType hitType, Owner owner)
    {
        // With checkOnlyOverClocked set, only OverClock and AoeOverClock hits count, and ignored
        // hits do not restart the timer.
        if(checkOnlyOverClocked && hitType != HitType.AoeOverClock && hitType != HitType.OverClock)
        {
            return;
        }
        totalDamages += damages;
        resultDisplay.text = totalDamages.ToString();
        timer = 0f;
        // Stopping the previous flash keeps its red reset from cutting a new flash short.
        if(hitCoroutine != null)
        {
            StopCoroutine(hitCoroutine);
        }
        hitCoroutine = StartCoroutine(HitCouroutine());
    }

    IEnumerator HitCouroutine()
    {
        for(int i = 0; i < spriteRenderers.Length; ++i)
        {
            // This sets red to full and alpha to 1 while keeping green and blue, then after 0.032
            // s sets red back to 0.
            spriteRenderers[i].color = new Color(1f, spriteRenderers[i].color.g, spriteRenderers[i].color.b, 1f);
        }
        yield return new WaitForSeconds(0.032f);
        for(int i = 0; i < spriteRenderers.Length; ++i)
        {
            spriteRenderers[i].color = new Color(0f, spriteRenderers[i].color.g, spriteRenderers[i].color.b, 1f);
        }
    }
}
