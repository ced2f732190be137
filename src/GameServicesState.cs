/// <summary>
/// PlayerSave.useGameServices: not decided yet, signed in, or declined.
/// </summary>
public enum GameServicesState
{
	Undecided,
	SignedIn,
	Declined
}
