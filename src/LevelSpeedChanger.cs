/*
 * Trigger that eases the level's base speed to its own speed when reached. It also changes the
 * players' speed factor multiplier only when its value is 0 or more; the default -1 means no
 * change. LevelManager.ResetSpeed also reads these values from the checkpoint's changer.
 */
using UnityEngine;
using UnityEngine.Serialization;

public sealed class LevelSpeedChanger : Trigger
{
    public float speed;

    [SerializeField]
    private float duration;

    public float playerSpeedFactorMultiplier = -1f;

    private LevelManager levelManager;

    public override bool Initialize()
    {
        levelManager = GameManager.instance.levelManager;
        return base.Initialize();
    }

    public override void Activate()
    {
        base.Activate();
        levelManager.ChangeTargetSpeed(speed, duration);

        if (playerSpeedFactorMultiplier >= 0f) levelManager.ChangePlayerSpeedFactorMultiplier(playerSpeedFactorMultiplier, duration);
    }
}
