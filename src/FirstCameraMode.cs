/// <summary>
/// How the first camera of a level comes into view.
/// </summary>
public enum FirstCameraMode
{
	FlyIn,
	Spin180
}
