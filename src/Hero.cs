/*
 * Holds one hero's health, stress, mood and skills. AdventureManager reads these for display and
 * changes them through TakeStress, ReduceStress and TakeDamage. The has_acted, ko and helper
 * fields carry turn state, and Party clears has_acted and helper at each round start.
 */
using UnityEngine;
using System.Collections.Generic;

// ----------------------------------------------------------------------

public class Hero : MonoBehaviour
{

	public int health = 10;
	public int health_max = 10;
	public int stress; // NOTE- By default 0 to 10.
	public int stress_max = 10;

	public Sprite portrait;
	public MOOD mood;
	public bool mood_good = true;

	/// <summary>
	/// These are parallel lists set in the inspector and merged into skills by Awake, so
	/// skill_values needs at least as many entries as skill_names.
	/// </summary>
	public List<string> skill_names;
	public List<int> skill_values;
	public Dictionary<string, int> skills;

	public bool has_acted;
	public bool ko;

	public Hero helper;

	// ----------------------------------------------------------------------
	// Core.

	void Awake()
	{
		skills = new Dictionary<string, int>();
		for (int i = 0; i < skill_names.Count; i++) {
			// When a name appears twice, the later value replaces the earlier one.
			skills[skill_names[i]] = skill_values[i];
		}
	}

	// ----------------------------------------------------------------------

	public int GetSkill(string skill)
	{
		if (skills.ContainsKey(skill)) {
			return skills[skill];
		}
		return 0;
	}

	public string ListSkills()
	{
		string txt = "Skills: ";
		foreach (string k in skills.Keys) {
			txt = txt + k + " " + skills[k] + ", ";
		}
		// This trims the trailing ", ". With no skills, "Skills: " becomes "Skills".
		txt = txt.Substring(0, txt.Length - 2);
		return txt;
	}

	// ----------------------------------------------------------------------
	// UI.

	// NOTE- Unused at the moment.
	public string ShowStatus()
	{
		if (ko) {
			return "\nKNOCKED OUT";
		}
		string s = "\nHealth: " + health + ", Stress: " + stress;
		// Stress of 8 or more adds a warning.
		if (stress >= 8) {
			s = s + " (Watch out!)";
		}
		return s;
	}

	public string ShowMood()
	{
		return GetMoodText();
	}

	public string GetMoodText()
	{
		switch (mood) {
			// mood_good picks the positive or negative word for each mood.
			case MOOD.BRAVE: return mood_good ? "Brave" : "Reckless";
			case MOOD.CALM: return mood_good ? "Calm" : "Depressed";
			case MOOD.CAREFUL: return mood_good ? "Careful" : "Timid";
			case MOOD.CHEERFUL: return mood_good ? "Cheerful" : "Manic";
			default: Debug.LogError("Invalid mood. Your feelings are WRONG!");
				return "????";
		}
	}

	// ----------------------------------------------------------------------

	public bool TakeStress(int n, bool as_helper = false)
	{
		// Stress is not capped. For example, 9 plus 2 gives 11, and the call returns false because
		// 11 is not below 10.
		stress = stress + n;
		return stress < stress_max;
	}

	public void ReduceStress(int n = 0) {
		// Zero stands for the default amount of 2, so a reduction of 0 is never applied.
		if (n == 0) {
			n = 2;
		}
		stress = stress - n;
		if (stress < 0) { stress = 0; } // Min stress is zero.
	}

	public bool TakeDamage(int n)
	{
		health = health - n;
		// Health can go below zero, and any result of 0 or less counts as down.
		return health > 0;
	}

	public int GetHelperBonus(Hero ally, string skill)
	{
		// The bonus is 2 whatever the ally or skill.
		return 2;
	}
}
