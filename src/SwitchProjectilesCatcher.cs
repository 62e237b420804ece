/*
 * Counts projectile hits taken while its collider is on during a switch, then turns them into
 * overclock and a running total of absorbed bullets. Enable resets the count, and GiveOverClock
 * and PlayFeedBack read it after Disable, so each switch's count lasts until the next Enable.
 */
using UnityEngine;

public class SwitchProjectilesCatcher : MonoBehaviour, IDamageable
{
    [SerializeField] private Collider2D coll;

    [SerializeField] private int overclockBonus;
    
    [SerializeField] private SoundData sound;
    [SerializeField] private ParticleSystemController particleSystemController;

    private OverClock overClock;
    
    private int hitCount;

    private int absorbedBulletsInARow;

    public void Initialize(PlayerManager _playerManager)
    {
        overClock = _playerManager.overClock;
        absorbedBulletsInARow = 0;
        Disable();
    }

    public void ResetAbsorbedBullets()
    {
        absorbedBulletsInARow = 0;
    }

    public void Enable()
    {
        coll.enabled = true;
        hitCount = 0;
    }

    public void PlayFeedBack()
    {
        if (hitCount > 0)
        {
            particleSystemController.Play();
            StatsManager.instance.AddToAbsorbedBullets(hitCount);
            
            // The streak grows across switches until ResetAbsorbedBullets clears it, which
            // PlayerSwitcher.Enable does; a switch with no hits leaves it unchanged.
            absorbedBulletsInARow += hitCount;
            StatsManager.instance.UpdateToAbsorbedBulletsInARow(absorbedBulletsInARow);
        }
    }

    public void GiveOverClock()
    {
        // Adds overclockBonus once per hit, so 3 hits with a bonus of 5 call AddOverClock three
        // times with 5.
        for (int i = 0; i < hitCount; i++)
        {
            overClock.AddOverClock(overclockBonus);
        }
    }

    public void Disable()
    {
        coll.enabled = false;
    }

    /// <summary>
    /// Damage, hit type and owner are ignored; each hit plays the sound and counts as one.
    /// </summary>
    public void Hit(int damages, HitType hitType, Owner owner)
    {
        SoundPlayer.instance.PlaySound(sound);
        hitCount++;
    }
}
