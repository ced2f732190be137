/// <summary>
/// How the player may look around from a camera element.
/// </summary>
public enum CameraType
{
	Fixed,
	LookX50,
	LookX55,
	LookX100,
	LookX150,
	LookX200,
	LookX250,
	LookX360,
	LookYP40,
	LookCraneHorizontal,
	LookCraneFree,
	LookCraneFree2,
	LookCraneFree2InvertY,
	MoveOneWayY
}
