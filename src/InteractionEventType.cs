/// <summary>
/// What happened to the focused element this frame. CameraControls sends Drag while the finger moves,
/// Up on a tap, DragEnd on release and Update every frame.
/// </summary>
public enum InteractionEventType
{
	Drag,
	Up,
	DragEnd,
	Update,
	// Other names the levels and puzzles test for live drag feedback: each one is the moving drag.
	Down = Drag,
	Click = Drag,
	DragStart = Drag,
	Move = Drag,
	TapOrClick = Drag
}
