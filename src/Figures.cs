/// <summary>
/// Eight values, with none first at 0 and lightning last at 7.
/// </summary>
public enum Figures{
        none,
        horizontal,
        vertical,
        up,
        left,
        down,
        right,
        lightning,
}
