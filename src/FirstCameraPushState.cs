/// <summary>
/// Progress of the first camera's entrance; the default value means it has not started.
/// </summary>
public enum FirstCameraPushState
{
	NotPushed,
	Playing,
	Played
}
