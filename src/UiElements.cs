/// <summary>
/// UI buttons a recorded test step can press; parsed by name from step files.
/// </summary>
public enum UiElements
{
	None,
	Back
}
