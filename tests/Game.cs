// Test helper: plays the game through the host as the console does, from a clean start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	public static StringWriter output; // Screens and sounds.
	public static StringWriter log;

	// Clears the scripts' own static guards too, which outlive a test.
	public static void Start(string scene)
	{
		foreach (Type t in typeof(Party).Assembly.GetTypes()) {
			FieldInfo guard = t.GetField("this_object_created", BindingFlags.Static | BindingFlags.NonPublic);
			if (guard != null) {
				guard.SetValue(null, false);
			}
		}
		output = new StringWriter();
		log = new StringWriter();
		Console.SetOut(output);
		Console.SetError(log);
		Host.Start(scene);
	}

	public static void EnterAdventure(string quest = "Alchemy 101")
	{
		Start("Main");
		Click("Start");
		Click(quest);
		Click("Get Going");
	}

	public static string Screen { get { return Host.Screen(new List<Button>()); } }

	// Clicks the first button whose name or label starts so ("" clicks empty space), then runs
	// time on as the console does, unless told not to.
	public static void Click(string label, bool run_on = true)
	{
		List<Button> buttons = new List<Button>();
		Host.Screen(buttons);
		int n = buttons.FindIndex(b => b.name == label || b.GetComponentInChildren<Text>().text.StartsWith(label)) + 1;
		Assert.True(label == string.Empty || n > 0, "No button " + label + " on\n" + Screen);
		Host.Click(label == string.Empty ? string.Empty : n.ToString());
		if (run_on) {
			Host.RunOn();
		}
	}

	public static void Seconds(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Engine.FRAME_SECONDS); i++) {
			Engine.Frame(false);
		}
	}

	public static T Find<T>(string name) where T : class
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	public static int Count(string text, string part)
	{
		return text.Split(part).Length - 1;
	}
}
