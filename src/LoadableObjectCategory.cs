/// <summary>
/// Four categories numbered 0 to 3 in order; Chest is 0 and so is the default.
/// </summary>
public enum LoadableObjectCategory{
    Chest,
    Devourer,
    Question,
    Lighthouse
}
