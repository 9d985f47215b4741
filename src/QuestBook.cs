/*
 * Defines serializable quest and challenge data and a persistent QuestBook that indexes them by
 * lowercase keys. QuestBook selects the active quest and hands out fresh copies of challenges, so
 * play can change one without touching the stored data. Quests are keyed by source and name joined
 * with a comma, and challenges by name alone. SetUpChallenge takes a progress index into the
 * active quest's list of challenge names.
 */
using UnityEngine;
using System.Collections.Generic;

// ---------------------------------------------------------

[System.Serializable]
public class ChallengeStep
{
	/// <summary>
	/// Every field is a string, int or bool, so the copy shares no mutable state with the original.
	/// </summary>
	public ChallengeStep GetCopy()
	{
		ChallengeStep s = new ChallengeStep();
		s.description = description;
		s.desc = desc;
		s.skill = skill;
		s.difficulty = difficulty;
		s.passed = passed;
		s.bypassed = bypassed;
		s.attack_power = attack_power;
		s.attack_tactics = attack_tactics;
		s.alternate_skill = alternate_skill;
		s.alternate_difficulty = alternate_difficulty;
		s.alternate_attempt_text = alternate_attempt_text;
		return s;
	}

	public string description;
	public string desc;
	public string skill;
	public int difficulty;
	/// <summary>
	/// Either flag counts a step as resolved for IsDone, for the UI and for the enemy turn.
	/// </summary>
	public bool passed;
	public bool bypassed;
	/// <summary>
	/// A step with attack_power 0 never attacks during the enemy turn.
	/// </summary>
	public int attack_power;
	public string attack_tactics = "random";

	// Only for alternate methods.
	public string alternate_skill;
	public int alternate_difficulty;
	public string alternate_attempt_text;
}

// ---------------------------------------------------------

[System.Serializable]
public class Challenge
{
	public string source_id = string.Empty;
	public string name;
	public string background_image;
	public string music = string.Empty;
	public string description;
	/// <summary>
	/// Unless set otherwise, a challenge has no round limit.
	/// </summary>
	public int rounds = NO_LIMIT;
	public bool any_order;
	public string tags_csv = string.Empty;
	public int difficulty = 1;
	public List<ChallengeStep> steps;

	public Challenge GetCopy()
	{
		Challenge c = new Challenge();
		c.source_id = source_id;
		c.name = name;
		c.background_image = background_image;
		c.music = music;
		c.description = description;
		c.rounds = rounds;
		c.any_order = any_order;
		c.tags_csv = tags_csv;
		c.difficulty = difficulty;

		// A new list of copied steps means that passing a step in play does not mark the stored
		// challenge.
		c.steps = new List<ChallengeStep>();
		foreach (ChallengeStep step in steps) {
			c.steps.Add(step.GetCopy());
		}
		return c;
	}

	// Given to indicate unlimited quest.
	public const int NO_LIMIT = -1;

	// Check if each challenge step has been passed or bypassed.
	public bool IsDone()
	{
		// An empty step list counts as done.
		foreach (ChallengeStep s in steps) {
			if ((!s.passed) && (!s.bypassed)) {
				return false;
			}
		}
		return true;
	}
}

// ---------------------------------------------------------

[System.Serializable]
public class Quest
{
	public string source_id = string.Empty;
	public string name;
	public string description;
	public int difficulty;
	public int length_min = 1;
	public int length_max = 1;
	/// <summary>
	/// Holds challenge names, which are looked up without regard to case.
	/// </summary>
	public List<string> challenges;

	public Quest()
	{
		challenges = new List<string>();
	}
}

// ---------------------------------------------------------

// A container for quests and challenges, and functions for managing the current quest/challenge.
public class QuestBook : MonoBehaviour
{
	/// <summary>
	/// These are authored lists, indexed into the dictionaries below by LoadQuests.
	/// </summary>
	public List<Quest> quests_text;
	public List<Challenge> challenges_text;

	private Dictionary<string, Quest> quests;
	private Dictionary<string, Challenge> challenges;
	public Quest active_quest;
	public Challenge active_challenge;

	const char SPLIT_KEY = ',';

	static bool this_object_created = false;
	
	// ---------------------------------------------------------

	void Awake()
	{
		// A duplicate created by a later scene load is destroyed before loading, so only the first
		// book persists.
		if (this_object_created) {
			Destroy(this.gameObject);
			return;
		} else {
			this_object_created = true;
			DontDestroyOnLoad(this.gameObject);
		}

		LoadQuests();
	}

	// ---------------------------------------------------------

	void LoadQuests()
	{
		quests = new Dictionary<string, Quest>();
		challenges = new Dictionary<string, Challenge>();

		foreach (Quest quest in quests_text) {
			// A source_id of "A" and a name of "Trial" give the key "a,trial". A later quest with
			// the same key replaces the earlier one.
			string key = quest.source_id.ToLower() + SPLIT_KEY + quest.name.ToLower();
			quests[key] = quest;
		}
		foreach (Challenge challenge in challenges_text) {
			string key = challenge.name.ToLower();
			challenges[key] = challenge;
		}
	}

	public Quest FetchQuest(string name, string source = "")
	{
		string quest_key = source.ToLower() + SPLIT_KEY + name.ToLower();
		// Indexing the dictionary throws KeyNotFoundException for an unknown quest.
		return quests[quest_key];
	}

	public void StartQuest(string name, string source = "")
	{
		// An unknown key logs an error and leaves the previous active_quest in place.
		string quest_key = source + SPLIT_KEY + name;
		if (quests.ContainsKey(quest_key.ToLower())) {
			Debug.Log("Active quest set: " + name);
			active_quest = quests[quest_key.ToLower()];
		} else {
			Debug.LogError("Couldn't find quest: " + source + ", " + name);
		}
	}

	// NOTE- Quest progress input is 0-2.
	public void SetUpChallenge(int quest_progress=0)
	{
		// The index must be within active_quest.challenges, and each name there must match a
		// challenge name, ignoring case, or the lookup throws.
		Debug.Log("SetUpChallenge: " + quest_progress);

		// Get challenge name.
		string challenge_key = active_quest.challenges[quest_progress];

		// Look up the full challenge in the database.
		Challenge c = challenges[challenge_key.ToLower()].GetCopy();

		Debug.Log("New challenge: " + challenge_key);
		active_challenge = c;
	}
}
