/*
 * Level weapon that only exists at or above a chosen difficulty, with no owning player. Below that
 * difficulty Initialize switches the object off and Enable does nothing.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class EnvironmentWeapon : LevelComponent
{
    [SerializeField]
    protected Difficulty difficulty;
    [SerializeField]
    protected BaseWeapon weapon;

    public override void Initialize()
    {
        if (MainManager.instance.difficulty < difficulty)
        {
            // Deactivating stops this object's update callbacks and triggers OnDisable.
            gameObject.SetActive(false);
            return;
        }

        weapon.Initialize(Owner.none);
    }

    public override void Enable()
    {
        // Checked again because Enable may still be called on this component after Initialize
        // deactivated it.
        if (MainManager.instance.difficulty < difficulty) return;
        weapon.Enable();
        weapon.Shoot();
    }

    /// <summary>
    /// Stops fire whenever the object is switched off, for example when its block is deactivated.
    /// </summary>
    protected virtual void OnDisable()
    {
        weapon.StopShoot();
    }

    protected void OnDrawGizmos()
    {
        // Editor marker color follows the required difficulty.
        if (difficulty == Difficulty.Easy) Gizmos.color = Color.cyan;
        else if (difficulty == Difficulty.Normal) Gizmos.color = Color.magenta;
        else Gizmos.color = Color.red;

        Gizmos.DrawSphere(transform.position, 0.25f);
    }
}
