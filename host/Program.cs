// The console start: does the engine's part for the game's scripts. It runs frames of simulated
// time, shows the screen as text and takes clicks from typed input (see README.md).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	const int FRAMES_PER_SECOND = 20;
	static string last_screen = string.Empty;

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "Main");
		string line;
		while ((line = Console.ReadLine()) != null) {
			Click(line);
			RunOn();
		}
	}

	// Starts at the scene as pressing Play with it open in the editor.
	public static void Start(string scene)
	{
		last_screen = string.Empty;
		Engine.Play(Scenes.table, scene);
		RunOn();
	}

	// Runs time on a second at a time, printing the screen when it changes, until five seconds in a
	// row pass with no Invoke or load pending and no change.
	public static void RunOn()
	{
		int quiet = 0;
		while (quiet < 5) {
			for (int i = 0; i < FRAMES_PER_SECOND; i++) {
				Engine.Frame(false);
			}
			string screen = Screen(new List<Button>());
			bool changed = screen != last_screen;
			if (changed) {
				Console.WriteLine(screen);
				last_screen = screen;
			}
			quiet = (changed || Engine.busy) ? 0 : quiet + 1;
		}
	}

	// A button's number clicks it; an empty line clicks empty space.
	public static void Click(string line)
	{
		List<Button> buttons = new List<Button>();
		Screen(buttons);
		Button button = null;
		int n;
		if (line.Trim() != string.Empty) {
			if (!int.TryParse(line, out n) || n < 1 || n > buttons.Count) {
				Console.WriteLine("There is no button " + line.Trim() + ".");
				return;
			}
			button = buttons[n - 1];
		}
		Engine.Frame(true);
		if (button != null) {
			button.onClick.Invoke();
		}
	}

	// ---------------------------------------------------------

	// The scene's name, then what the active objects show, in hierarchy order.
	public static string Screen(List<Button> buttons)
	{
		StringBuilder screen = new StringBuilder("== " + Application.loadedLevelName + " ==\n");
		foreach (GameObject root in Engine.roots) {
			Show(root.transform, screen, buttons);
		}
		return screen.ToString();
	}

	static void Show(Transform t, StringBuilder screen, List<Button> buttons)
	{
		if (!t.gameObject.activeSelf) {
			return;
		}
		Button button = t.GetComponent<Button>();
		Toggle toggle = t.GetComponent<Toggle>();
		if (button != null) {
			buttons.Add(button);
			screen.AppendLine("[" + buttons.Count + "] " + t.GetComponentInChildren<Text>().text);
			return;
		}
		if (toggle != null) {
			screen.AppendLine((toggle.isOn ? "[x] " : "[ ] ") + t.GetComponentInChildren<Text>().text);
			return;
		}
		Text text = t.GetComponent<Text>();
		Image image = t.GetComponent<Image>();
		if (text != null && text.text != string.Empty) {
			screen.AppendLine(text.text.TrimEnd('\n'));
		}
		if (image != null && image.sprite != null) {
			screen.AppendLine(image.sprite.name);
		}
		foreach (Transform child in t) {
			Show(child, screen, buttons);
		}
	}
}
