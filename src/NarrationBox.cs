/*
 * Shows the most recent messages, up to max_lines, as one text, rebuilding it from a list on each
 * Say.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// ------------------------------------------

public class NarrationBox : MonoBehaviour
{
	List<string> lines; // A stack of text lines.
	Text text;

	public int max_lines = 6;

	// ---------------------------------------------------------

	void Awake()
	{
		lines = new List<string>();
		text = GetComponent<Text>();
	}

	// ---------------------------------------------------------

	// Show new text.
	public void Say(string s)
	{
		lines.Add(s + "\n");

		// The oldest line is dropped, so with the default of 6 the seventh message pushes out the
		// first.
		if (lines.Count > max_lines) {
			lines.RemoveAt(0);
		}
		string output = string.Empty;
		foreach (string line in lines) {
			output = output + line;
		}
		text.text = output;
	}

	// ---------------------------------------------------------

	// Clear text.
	public void Clear()
	{
		lines = new List<string>();
		text.text = string.Empty;
	}
}
