/// <summary>
/// The finger of a walkthrough recording; stored as a byte.
/// </summary>
public enum FingerState
{
	None,
	Down,
	Moving,
	Up
}
