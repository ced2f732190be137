/// <summary>
/// The menu's level information panel; the level bases import it with using static.
/// </summary>
public class LevelInformationUI
{
}
