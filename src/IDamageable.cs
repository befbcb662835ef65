/// <summary>
/// The structure of any class that inherits this interface must be able to
/// receive damage and react to it.
/// </summary>
public interface IDamageable
{
    /// <summary>
    /// Presumably triggered by OnTriggerEnter, a combat action is done
    /// against any script that has this method. The implementation of
    /// receiving damage is entirely up to each implementation of this
    /// interface.
    /// </summary>
    /// <param name="Instigator">
    /// If there is any need of additional complex information regarding the
    /// instigator of the hurting action, use this variable. 
    /// </param>
    void GetHurt(IDamager Instigator);

    /// <summary>
    /// The object inheriting this interface will simply destroy itself.
    /// </summary>
    void Die();
}
