/// <summary>
/// When the script inheriting this interface interacts with an object inheriting 
/// IDamageable, this interface provides a standardised method to deal damage and
/// info regarding how much damage is done per interaction.
/// </summary>
public interface IDamager
{
    /// <summary>
    /// Represents the amount of damage inflicted with each interaction.
    /// </summary>
    float damage { get; set; }

    /// <summary>
    /// This should be called to deliver a "hit" and invoke the corresponding action
    /// on all subscribed IDamageable methods. This is intended to be called manually,
    /// whereas DamageTrigger and DamageCollider are intended to be used to detect
    /// physics when turned on. 
    /// </summary>
    /// <param name="victim">
    /// Damageable object to deal damage to. 
    /// </param>
    void Hurt(IDamageable victim);
}
