using System;
using System.Globalization;
using System.IO;

/// <summary>
/// The start: dotnet run --project host -- Level2. Plays the Unity player's part and reads the
/// player's commands from standard input: tap NAME, drag NAME DX DY [FROMX FROMY [SECONDS]],
/// turn NAME DEGREES, path NAME NAME..., press BUTTON, wait SECONDS, look NAME, pause, quit.
/// </summary>
public static class Program
{
	const string Usage = "commands: tap NAME, drag NAME DX DY [FROMX FROMY [SECONDS]], turn NAME DEGREES, path NAME NAME..., press BUTTON, wait SECONDS, look NAME, pause, quit";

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
			try
			{
				switch (words[0])
				{
					case "tap" when words.Length == 2: error = Finger.tap(words[1]); break;
					case "drag" when words.Length is 4 or 6 or 7:
						float[] n = Array.ConvertAll(words[2..], float.Parse);
						error = Finger.drag(words[1], n[0], n[1], n.Length > 2 ? n[2] : 0f, n.Length > 2 ? n[3] : 0f, n.Length > 4 ? n[4] : 0f);
						break;
					case "turn" when words.Length == 3: error = Finger.turn(words[1], float.Parse(words[2])); break;
					case "path" when words.Length >= 3: error = Finger.path(words[1..]); break;
					case "press" when words.Length >= 2: error = Finger.pressButton(string.Join(" ", words, 1, words.Length - 1)); break;
					case "look" when words.Length == 2: Console.WriteLine(Finger.look(words[1])); break;
					case "wait" when words.Length == 2: Finger.run(float.Parse(words[1])); break;
					case "pause": UnityEngine.Player.Pause(true); UnityEngine.Player.Pause(false); break;
					case "quit": UnityEngine.Player.Quit(); return 0;
					default: error = Usage; break;
				}
			}
			catch (FormatException) { error = Usage; }
			if (error != null) Console.WriteLine(error);
			Console.WriteLine(Finger.status());
		}
		UnityEngine.Player.Quit();
		return 0;
	}
}
