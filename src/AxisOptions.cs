/// <summary>
/// Three options numbered 0 to 2 in declaration order; reordering them changes their integer
/// values.
/// </summary>
public enum AxisOptions
{
	Both,
	Horizontal,
	Vertical
}
