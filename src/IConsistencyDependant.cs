/// <summary>
/// This is not a perfect solution, but since the OnDestroy() method doesn't
/// guarantee target references will be cleared at runtime, it can function
/// as an intermediate solution. If any class references an instance of a
/// class that inherits this interface, the safest course of action is to
/// consider that reference gone when there is no active instance of that
/// same reference.
/// </summary>
public interface IConsistencyDependant
{
    /// <summary>
    /// Executed by another script when what is expected to happen in the
    /// lifetime of an active instance doesn't happen. Executing this method
    /// permanently disables the instance of the script that inherits it.
    /// </summary>
    void ConsistencyCheck();
}
