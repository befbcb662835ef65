/// <summary>
/// Four values numbered 0 to 3 in declaration order, with None last at 3.
/// </summary>
public enum BannerType
{
    Little,
    Big,
    Error,
    None
}
