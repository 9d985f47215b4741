using UnityEngine;
using System.Collections.Generic;

// ---------------------------------------------------

public class Party : MonoBehaviour
{
	public int quests_completed;
	public List<Hero> heroes;
	public int active_hero;
	public int quest_progress; // Which challenge we're on.

	static bool this_object_created = false;

	// ---------------------------------------------------

	void Awake()
	{
		if (this_object_created) {
			Destroy(this.gameObject);
			return;
		} else {
			this_object_created = true;
			DontDestroyOnLoad(this.gameObject);
		}

		// Init heroes from children.
		int child_count = transform.childCount;
		for (int i = 0; i < child_count; i++) {
			heroes.Add(transform.GetChild(i).GetComponent<Hero>());
		}
	}

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	// ----------------------------------------------------

	// Returns whether or not the party can still act (or has been defeated).
	public bool StartRound()
	{
		// Reset things.
		foreach (Hero h in heroes) {
			h.has_acted = false;
			h.helper = null;
		}
		active_hero = 0;
		return CycleToNextHero();
	}

	// ----------------------------------------------------

	public bool CycleToNextHero()
	{
		// Returns false when everyone has acted.
		int count = heroes.Count;
		while (true) {
			Hero h = heroes[active_hero];
			if ((!h.ko) && (!h.has_acted)) {
				return true;
			}
			count--;
			if (count == 0) {
				// All heroes non-viable to act.
				return false;
			}
			active_hero++; // Wraps around.
			if (active_hero == heroes.Count) {
				active_hero = 0;
			}
		}		
	}
}
