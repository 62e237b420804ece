/// <summary>
/// When triggered, runs base activation, then activates each listed level component in order.
/// </summary>
public class LevelComponentTrigger : Trigger
{
    [UnityEngine.SerializeField]
    private LevelComponent[] levelComponents;

    public override void Activate()
    {
        base.Activate();
        for (int i = 0; i < levelComponents.Length; i++)
        {
            levelComponents[i].Activate();
        }
    }
}
