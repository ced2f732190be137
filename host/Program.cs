using System;
using System.Globalization;
using System.IO;

/// <summary>
/// The start: dotnet run --project host -- Level2. Plays the Unity player's part and reads the
/// player's commands from standard input: tap NAME, drag NAME DX DY [FROMX FROMY], press BUTTON,
/// wait SECONDS, look NAME, pause, quit.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string saveFolder = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_SAVE_FOLDER") ?? "save");
		Console.WriteLine("Save folder: " + saveFolder);
		Finger.start(args.Length > 0 ? args[0] : "Level2", saveFolder);
		Console.WriteLine(Finger.status());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string error = null;
			switch (words[0])
			{
				case "tap" when words.Length == 2: error = Finger.tap(words[1]); break;
				case "drag" when words.Length == 4: error = Finger.drag(words[1], float.Parse(words[2]), float.Parse(words[3])); break;
				case "drag" when words.Length == 6: error = Finger.drag(words[1], float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4]), float.Parse(words[5])); break;
				case "look" when words.Length == 2: Console.WriteLine(Finger.look(words[1])); break;
				case "press" when words.Length == 2: error = Finger.pressButton(words[1]); break;
				case "wait" when words.Length == 2: Finger.run(float.Parse(words[1])); break;
				case "pause": UnityEngine.Player.Pause(true); UnityEngine.Player.Pause(false); break;
				case "quit": UnityEngine.Player.Quit(); return 0;
				default: error = "commands: tap NAME, drag NAME DX DY [FROMX FROMY], press BUTTON, wait SECONDS, look NAME, pause, quit"; break;
			}
			if (error != null) Console.WriteLine(error);
			Console.WriteLine(Finger.status());
		}
		UnityEngine.Player.Quit();
		return 0;
	}
}
