/// <summary>
/// Single-method contract for objects driven by an external DoUpdate call.
/// </summary>
public interface IUpdatable
{
    void DoUpdate();
}
