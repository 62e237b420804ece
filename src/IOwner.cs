/// <summary>
/// Lets an object be assigned one of the Owner values.
/// </summary>
public interface IOwner
{
    void SetOwner(Owner _owner);
}
