/// <summary>
/// Three modes numbered 0 to 2 in declaration order: Fixed, Floating, Dynamic.
/// </summary>
public enum JoystickType
{
	Fixed,
	Floating,
	Dynamic
}
