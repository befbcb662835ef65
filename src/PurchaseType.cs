/// <summary>
/// Three purchase kinds numbered 0 to 2; standar is 0 and so is the default.
/// </summary>
public enum PurchaseType
{
    standar,
    pet,
    chest
}
