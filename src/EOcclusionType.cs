/// <summary>
/// Two values, Occluder=0 and Occluded=1; the trailing comma is legal C#.
/// </summary>
public enum EOcclusionType
{
    Occluder,
    Occluded,
}
