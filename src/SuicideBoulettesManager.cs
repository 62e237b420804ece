/*
 * Fires a burst of pooled projectiles from a given transform toward a chosen player, spacing the
 * shots two physics steps apart.
 */
using System.Collections;
using UnityEngine;

public class SuicideBoulettesManager : MonoBehaviour
{
    [SerializeField] private ParticleProjectile suicideBoulette;
    private ParticleProjectile suicideBoulettePool;

    private Vector3 defaultSuicideBouletteDirection = new Vector3(0, -1, 0);

    private WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

    public void Initialize()
    {
        suicideBoulettePool = GameManager.instance.particleProjectilePool.GetParticleProjectile(suicideBoulette, Owner.none);
    }

    public void LaunchSuicideBoulettes(int count, Transform trsf)
    {
        StartCoroutine(LaunchSuicideBoulettesCoroutine(count, trsf));
    }

    private IEnumerator LaunchSuicideBoulettesCoroutine(int count, Transform trsf)
    {
        // The aim is worked out once before firing, so every shot in the burst shares it; if no
        // target is found, the shots go straight down.
        Vector3 direction = defaultSuicideBouletteDirection;

        PlayerManager player = GameManager.instance.targetFinder.GetTargetPlayer(trsf.localPosition, PlayersSwitchManager.GetSwitchStatFromPosition(trsf.position.x));
        if (player != null)
        {
            direction = (player.trsf.localPosition - trsf.position).normalized;
        }

        for (int i = 0; i < count; i++)
        {
            suicideBoulettePool.Shoot(GameManager.instance.infiniteLoopSuicideBoulettesFactor, trsf.position, direction);

            // There is no wait after the last shot: a count of 3 fires on steps 0, 2 and 4, and a
            // count of zero or less fires nothing.
            if (i < count - 1)
            {
                yield return waitForFixedUpdate;

                yield return waitForFixedUpdate;
            }
        }
    }
}
