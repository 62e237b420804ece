/// <summary>
/// Single-method contract for objects driven by an external DoFixedUpdate call.
/// </summary>
public interface IFixedUpdatable
{
    void DoFixedUpdate();
}
