/// <summary>
/// Whether a ConstraintState clamps to min..max or wraps around. Bounded is the default; level saves
/// store it as Int32.
/// </summary>
public enum RepeatMode
{
	Bounded,
	Repeat
}
