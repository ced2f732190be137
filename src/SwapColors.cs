/// <summary>
/// Edge colours of SwapRotatorPuzzle tiles and rotators; saved as Int32.
/// </summary>
public enum SwapColors
{
	First,
	Second
}
