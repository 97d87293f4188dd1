// The console host: it does the engine's part for the scripts in src/. It builds the scene, runs
// frames and turns typed lines, from the keyboard or a piped file, into input and button presses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// This list is printed at start and again for any line that is unknown or fails its check.
	/// </summary>
	const string Commands = "commands: wait [N] | key R|S|M|D | shoot X Y N | play | upgrade N | next | retry | collect | pause | quit";

	public static void Main()
	{
		var panels = GameScene.Build();
		// One frame before the first Show lets Awake and Start run, so the panels print as the
		// game starts.
		Engine.Frame();
		Console.WriteLine(Commands);
		Show(panels);
		string line;
		// The loop ends at end of input, as with a piped file, or on "quit"; OnApplicationQuit is
		// sent either way.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// A word that is not a number becomes -1, which the ">= 0" checks reject. "wait x"
			// prints the commands, while a bare "wait" runs one frame.
			var numbers = words.Skip(1).Select(w => int.TryParse(w, out var n) ? n : -1).ToArray();
			switch (words.FirstOrDefault())
			{
				case "wait" when numbers.Length == 0 || numbers[0] >= 0:
					Frames(numbers.Length == 0 ? 1 : numbers[0]);
					break;
				// IsDefined rejects numeric words such as "7", which Enum.TryParse accepts as a
				// value outside the four keys.
				case "key" when words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode key) && Enum.IsDefined(key):
					Input.PressKey(key);
					Engine.Frame();
					break;
				// "shoot 540 1500 5" gives one frame of press plus 5 held frames, then a release
				// frame.
				case "shoot" when numbers.Length == 3 && numbers.All(n => n >= 0):
					Input.mousePosition = new Vector3(numbers[0], numbers[1], 0);
					Input.HoldMouseButton(true);
					Frames(1 + numbers[2]);
					Input.HoldMouseButton(false);
					Engine.Frame();
					break;
				case "play":
					UiManager.instance.StartGame();
					break;
				case "upgrade" when numbers.Length == 1:
					UiManager.instance.upgradeClicked(numbers[0]);
					break;
				// next, retry and collect act only while their panel is shown; otherwise they fall
				// through to the command list.
				case "next" when UiManager.instance.succedPanel.activeSelf:
					GameScene.Next();
					break;
				case "retry" when UiManager.instance.failPanel.activeSelf:
					GameScene.Retry();
					break;
				case "collect" when UiManager.instance.idlePrizePanel.activeSelf:
					UiManager.instance.idlePrizeEarned(1);
					break;
				case "pause":
					Engine.SendAll("OnApplicationPause", true);
					break;
				default:
					Console.WriteLine(Commands);
					// continue skips Show, so a rejected line prints only the command list.
					continue;
			}
			Show(panels);
		}
		Engine.SendAll("OnApplicationQuit");
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame();
	}

	// Each active panel with what is on it, then where each live person stands on the screen.
	static void Show(List<GameObject> panels)
	{
		foreach (var panel in panels.Where(p => p.activeSelf))
			Console.WriteLine(panel.name + ": " + string.Join(" | ", panel.GetComponents<Component>().Select(Describe).Where(s => s != null)));
		// People are printed in screen pixels so that their numbers can be typed back into shoot.
		var people = GameManager.instance.activeEnemyList.Where(e => e.isLive).Select(e => Camera.main.WorldToScreenPoint(e.transform.position));
		Console.WriteLine("people at pixels: " + string.Join(" ", people.Select(p => $"({p.x:0},{p.y:0})")));
	}

	/// <summary>
	/// Components with no case here, such as Transform, give null and are left out of the panel's
	/// line.
	/// </summary>
	static string Describe(Component item)
	{
		switch (item)
		{
			case Text text: return text.text;
			case Image image when image.sprite != null: return "[" + image.sprite.name + "]";
			case Image image: return "water " + Math.Round(image.fillAmount * 100) + "%";
			case Button button: return button.interactable ? "[double]" : "[double: off]";
			default: return null;
		}
	}
}
