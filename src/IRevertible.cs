/// <summary>
/// Object whose state is saved at a checkpoint and restored when the player returns to it.
/// </summary>
public interface IRevertible
{
    void Save();
    void Revert();
}
