/*
 * Holds the transforms, laser, renderers, effects and colliders of one boss half, and manages its
 * two defense turrets and big laser. Initialize and ResetPart leave both turrets inactive.
 * SpawnTurrets enables only the turrets that are not already active, so a turret that is still
 * alive is not enabled again.
 */
using UnityEngine;

public class Boss06Phase0Parts : MonoBehaviour
{
    public Transform root;

    public Transform shieldR;

    public Transform shieldL;

    public Transform[] topShields;

    public Transform coreDestructionTransform;

    public Boss06BigLaser bigLaser;

    public SpriteRenderer[] spriteRenderers;

    public ParticleSystem[] damagedFXs;

    public Collider2D[] colliders;

    [SerializeField]
    private Mob defenseTurretL;

    [SerializeField]
    private Mob defenseTurretR;

    [SerializeField]
    private bool switchStat;

    public void Initialize()
    {
        defenseTurretL.Initialize();
        defenseTurretR.Initialize();
        bigLaser.Initialize();
        defenseTurretL.gameObject.SetActive(value: false);
        defenseTurretR.gameObject.SetActive(value: false);
    }

    public void ResetPart()
    {
        defenseTurretL.gameObject.SetActive(value: false);
        defenseTurretR.gameObject.SetActive(value: false);
        bigLaser.ResetBigLaser();
    }

    public void SpawnTurrets()
    {
        if (!defenseTurretL.gameObjectActive)
        {
            defenseTurretL.Enable();
        }
        if (!defenseTurretR.gameObjectActive)
        {
            defenseTurretR.Enable();
        }
    }
}
