/*
 * Runs the turn-based challenge scene. On load it finds the persistent party, quest book, narrator
 * and music objects, starts a default quest if none is set, and copies the quest's first challenge
 * into play. Update runs one state handler per SetState call and rebuilds the UI when ui_dirty is
 * set. Action buttons fill a choice list whose listeners call back into attack or help. Each
 * finished action goes through StartChoiceForNextHero, which moves party.active_hero on or, when
 * nobody can act, schedules HandleEnemyTurn and then EndTurn by Invoke. EndTurn loops back to
 * ROUND_START, and EndChallenge advances to the quest's next challenge.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

// ------------------------------------------------------------

public class AdventureManager : MonoBehaviour
{
	// ----------------------------

	enum GAME_STATE { INTRO, ROUND_START, HERO_CYCLE, HERO_PICKACTION, HERO_PICKTARGET, DONE }

	/// <summary>
	/// These references are filled by name lookups in OnLevelWasLoaded and stay null until a load
	/// with index 4 has run.
	/// </summary>
	private QuestBook quest_book;
	private Quest quest;
	public Party party;
	/// <summary>
	/// Update consumes both flags. Setting either one to true makes Update do that work once on the
	/// next frame, so several UI changes in one frame cause a single rebuild.
	/// </summary>
	private bool ui_dirty = true;
	private bool state_changed = true;
	private SoundPlayer sound;
	private MusicPlayer music;

	GameObject prefab_hero_display;
	/// <summary>
	/// Indexed in step with party.heroes, so there must be at least as many displays as heroes.
	/// </summary>
	public GameObject[] hero_displays;
	GameObject challenge_panel;
	GameObject challenge_steps_holder;
	/// <summary>
	/// The prefab must carry a Toggle on its root and a Text somewhere in its children, because
	/// UpdateChallengeUI fills both.
	/// </summary>
	public GameObject prefab_challenge_step;

	NarrationBox narrator;

	public GameObject panel_actions;
	public GameObject panel_list;
	/// <summary>
	/// The prefab needs a Text child for its label, and its onClick gets a listener per use.
	/// </summary>
	public Button prefab_button;

	public GameObject button_victory;
	public GameObject button_failure;
			
	public Image background;
	/// <summary>
	/// Indexed by a challenge's background_image, which is stored as number text.
	/// </summary>
	public List<Sprite> backgrounds;

	// ----------------------------

	GAME_STATE state;
	static bool this_object_created = false;

	// ---------------------------------------------------------

	void Start()
	{
		// Set up the adventure level on start-up.
		OnLevelWasLoaded(4);
	}

	// ---------------------------------------------------------

	// Called on game start-up, and every time a new level is loaded.
	// From: http://docs.unity3d.com/ScriptReference/MonoBehaviour.html
	void OnLevelWasLoaded(int which)
	{
		// Set-up runs only for level index 4, and Start passes 4 itself so the same set-up runs
		// when this object starts.
		if (which != 4) { return; }

		// Get references to objects in the new level.
		party = GameObject.Find("Hero Party").GetComponent<Party>();

		challenge_panel = GameObject.Find("Challenge Panel");
		challenge_steps_holder = GameObject.Find("Challenge Steps Holder");
		narrator = GameObject.Find("Narration Text").GetComponent<NarrationBox>();
		quest_book = GameObject.Find("Quest Book").GetComponent<QuestBook>();
		sound = GameObject.Find("Sound Player").GetComponent<SoundPlayer>();
		music = GameObject.Find("Music Player").GetComponent<MusicPlayer>();
		quest_book = GameObject.Find("Quest Book").GetComponent<QuestBook>();

		// An empty name means no quest was chosen before this scene. StartQuest with an empty
		// source builds the key ",Alchemy 101", which is lowercased to ",alchemy 101" and matches
		// a quest whose source_id is empty.
		if (quest_book.active_quest.name == string.Empty) { // Use a default quest.
			Debug.Log("Starting the default quest.");
			quest_book.StartQuest("Alchemy 101", string.Empty);
		} else { // We've set an explicit quest.
			Debug.Log("Starting an already specified quest.");
		}

 		Debug.Log(quest_book.active_quest);
		quest = quest_book.active_quest;

		Debug.Log("Starting a quest: " + quest.name);

		// quest_progress indexes active_quest.challenges, so resetting it to 0 together with
		// SetUpChallenge(0) starts from the first challenge.
		party.quest_progress = 0;

		// The action panel stays hidden until the HERO_PICKACTION handler shows it.
		panel_actions.SetActive(false);
		quest_book.SetUpChallenge(0);

		string background_image = quest_book.active_challenge.background_image;
		if (background_image != string.Empty) {
			// The field holds an index as text, so "2" selects backgrounds[2]. int.Parse throws on
			// non-numeric text.
			int image_index = int.Parse(background_image);
			background.sprite = backgrounds[image_index];
		}

		// An empty music field falls back to "adventure", and MusicPlayer does not restart a track
		// that is already playing under the same name.
		string m = quest_book.active_challenge.music;
		if (m != string.Empty) {
			music.Play(m);
		} else {
			music.Play("adventure");
		}

		// This only flags the change; StateRoundStart runs on the next Update.
		SetState(GAME_STATE.ROUND_START);
	}

	// ---------------------------------------------------------
	// UI update not related to changing state.

	void UpdatePartyUI()
	{
		// Change the displays only as needed.
		for (int i = 0; i < party.heroes.Count; i++) {
			// The display prefab's child order is relied on. Child 0 is the skills text, child 1
			// is the portrait with its mask and the active marker and name, and children 2 and 3
			// are the health and stress sliders, each with its label at child 3. Reordering the
			// prefab breaks these lookups.
			GameObject display = hero_displays[i];

			Transform portrait_and_name = display.transform.GetChild(1);
			Image portrait = portrait_and_name.GetComponent<Image>();
			Image portrait_mask = portrait_and_name.GetChild(0).GetComponent<Image>();
			Transform is_active_and_name = portrait_and_name.GetChild(1);
			GameObject is_active = is_active_and_name.GetChild(0).gameObject;
			Text name = is_active_and_name.GetChild(1).GetComponent<Text>();
			Text skills = display.transform.GetChild(0).GetComponent<Text>();
			Transform health_obj = display.transform.GetChild(2);
			Transform stress_obj = display.transform.GetChild(3);
			Slider health = health_obj.GetComponent<Slider>();
			Slider stress = stress_obj.GetComponent<Slider>();
			Text health_label = health_obj.GetChild(3).GetComponent<Text>();
			Text stress_label = stress_obj.GetChild(3).GetComponent<Text>();

			Hero h = party.heroes[i];
			name.text = h.name;
			// This produces a skills line followed by the mood word on a second line, such as
			// "Brave".
			skills.text = h.ListSkills() + "\n" + h.ShowMood();
			portrait_mask.sprite = h.portrait;
			// Only the hero at party.active_hero shows the marker.
			is_active.SetActive(i == party.active_hero);
			health.maxValue = h.health_max;
			stress.maxValue = h.stress_max;
			health.value = h.health;
			stress.value = h.stress;
			// For example, 7 health of 10 reads "Health: 7/10".
			health_label.text = "Health: " + h.health.ToString() + "/" + h.health_max.ToString();
			stress_label.text = "Stress: " + h.stress.ToString() + "/" + h.stress_max.ToString();
		}
	}

	void UpdateChallengeUI()
	{
		Debug.Log("Challenge desc: " + quest_book.active_challenge.description);
		Debug.Log("Challenge rounds: " + quest_book.active_challenge.rounds);

		// The challenge panel's children are used as name holder, description and round counter,
		// in that order.
		challenge_panel.transform.GetChild(0).GetComponentInChildren<Text>().text =
			quest_book.active_challenge.name;
		challenge_panel.transform.GetChild(1).GetComponent<Text>().text =
			quest_book.active_challenge.description;
		int rounds_left = quest_book.active_challenge.rounds;
		// NO_LIMIT (-1) shows fixed text. Any other value is the count that EndTurn decrements on
		// the active copy.
		if (rounds_left == Challenge.NO_LIMIT) {
			challenge_panel.transform.GetChild(2).GetComponent<Text>().text =
				"No Time Limit";
		} else {
			challenge_panel.transform.GetChild(2).GetComponent<Text>().text =
				"Rounds Left: " + quest_book.active_challenge.rounds;
		}
		// The old checklist items are cleared first so that the steps are not listed twice after
		// each rebuild.
		DestroyChoiceButtons(challenge_steps_holder);

		// Add a checklist item for each step.
		foreach (ChallengeStep step in quest_book.active_challenge.steps) {
			// New check box/label.
			GameObject step_holder = Instantiate(
				prefab_challenge_step, transform.position, transform.rotation) as GameObject;
			// The label reads description, then skill and difficulty in brackets.
			step_holder.GetComponentInChildren<Text>().text = 
				step.description + " (" + step.skill + " " + step.difficulty + ")";

			step_holder.transform.SetParent(challenge_steps_holder.transform);

			Toggle toggle = step_holder.GetComponent<Toggle>();
			// The toggle only displays progress. It is checked once a step is passed or bypassed,
			// and the player cannot change it.
			toggle.isOn = (step.passed || step.bypassed);
			toggle.interactable = false;
		}
	}

	void UpdateUI()
	{
		UpdatePartyUI();
		UpdateChallengeUI();
	}

	// ---------------------------------------------------------

	void Update()
	{
		// The flag is cleared before the handler runs, so a handler that calls SetState raises it
		// again, and the next state runs on the following frame. INTRO and DONE have no handler.
		if (state_changed) {
			state_changed = false;
			switch (state) {
				case GAME_STATE.ROUND_START: StateRoundStart(); break;
				case GAME_STATE.HERO_CYCLE: StateHeroCycle(); break;
				case GAME_STATE.HERO_PICKACTION: StateHeroPickAction(); break;
			}
		}
		// The UI is rebuilt at most once per frame, however many changes set the flag.
		if (ui_dirty) {
			ui_dirty = false;
			UpdateUI();
		}
	}

	// ---------------------------------------------------------

	void SetState(GAME_STATE s)
	{
		state = s;
		state_changed = true;
		Debug.Log("State: " + s);
	}

	// ---------------------------------------------------------

	void StateRoundStart()
	{
		Debug.Log("Starting round.");
		// StartRound clears has_acted and helper on every hero, sets active_hero to 0 and searches
		// for a hero who is not knocked out. A false result means the whole party is knocked out.
		bool can_continue = party.StartRound();
		if (!can_continue) {
			Debug.Log("Party has been defeated!");
			// On defeat no further state is set, so the failure button is the only way on.
			narrator.Say("Your party has been defeated. Head back to town.");
			panel_actions.SetActive(false);
			button_failure.SetActive(true);
			return;
		}
		ui_dirty = true;
		SetState(GAME_STATE.HERO_CYCLE);
	}

	// ---------------------------------------------------------

	void StateHeroCycle()
	{
		// active_hero already points at a hero able to act, chosen by StartRound or
		// CycleToNextHero.
		Hero h = party.heroes[party.active_hero];
		narrator.Say(h.name + "'s turn.");
		SetState(GAME_STATE.HERO_PICKACTION);
	}

	// ---------------------------------------------------------

	void StateHeroPickAction()
	{
		// Pick action by player choice.
		panel_actions.SetActive(true);
	}

	// ---------------------------------------------------------

	public void StrikeButtonPressed()
	{
		Debug.Log("strike");
		Debug.Log(panel_list.transform.childCount);
		// The choice list is rebuilt on every press so no buttons remain from an earlier choice.
		DestroyChoiceButtons(panel_list);
		Debug.Log(panel_list.transform.childCount);
		panel_actions.SetActive(false);
		panel_list.SetActive(true);

		// Make a button for each challenge step needing resolution.
		int step_number = 0;
		// step_number counts every step, solved ones included, so it stays equal to the index into
		// steps. For example, if step 0 is passed and step 1 is open, the only button gets index
		// 1.
		foreach (ChallengeStep step in quest_book.active_challenge.steps) {
			if ((!step.passed) && (!step.bypassed)) {
				// The index is passed as a parameter, so each button's listener captures its own
				// copy rather than the loop counter.
				MakeButtonForChallengeStep(panel_list, step_number, step.desc, step.skill, step.difficulty);
			}
			step_number++;
		}
		MakeButtonForCancel(panel_list);

		Debug.Log(panel_list.transform.childCount);
		narrator.Say(party.heroes[party.active_hero].name + " tries to solve the problem...");
	}

	public void HelpButtonPressed()
	{
		Debug.Log("help");

		panel_actions.SetActive(false);
		panel_list.SetActive(true);
		DestroyChoiceButtons(panel_list);

		// Make a button for every ally.
		for (int i = 0; i < party.heroes.Count; i++) {
			Hero h = party.heroes[i];
			bool is_self = (i == party.active_hero);
			// A hero is left out if it is the acting hero, has already acted, already has a helper
			// or is knocked out. This allows at most one helper per hero per round.
			if (is_self || h.has_acted || h.helper || h.ko) {
				continue;
			}
			// Choosing an ally ends the helper's action through StartChoiceForNextHero.
			MakeButtonForHero(panel_list, i);
		}
		MakeButtonForCancel(panel_list);
	}

	public void RestButtonPressed()
	{
		Debug.Log("rest");
		narrator.Say(party.heroes[party.active_hero].name + " takes a break.");
		// With no argument, ReduceStress lowers stress by 2, and the value does not go below 0.
		party.heroes[party.active_hero].ReduceStress();
		ui_dirty = true;
		// Resting counts as the hero's action for this round.
		StartChoiceForNextHero();
	}

	public void WaitButtonPressed()
	{
		// Don't set anything on the current hero, just move on to the next.
		party.active_hero++;
		// This wraps around the party; with 3 heroes, index 2 moves to 0.
		if (party.active_hero == party.heroes.Count) {
			party.active_hero = 0;
		}
		// Passing false leaves the waiting hero's has_acted unset, so CycleToNextHero finds that
		// hero again after the others have acted.
		StartChoiceForNextHero(false);
	}

	// ---------------------------------------------------------

	void AttackChallenge(Hero hero, int which_step, string skill)
	{
		// An unknown skill counts as 0, so only the dice decide.
		int skill_val = hero.GetSkill(skill);
		ChallengeStep step = quest_book.active_challenge.steps[which_step];
		Debug.Log(hero.name + " uses " + skill + "(" + skill_val + ") against the challenge!");
		string text = hero.name + " uses " + skill + " against \"" + quest_book.active_challenge.steps[which_step].desc + "\". ";

		// The helper is read from the active hero, where PickAllyToHelp stored the ally who chose
		// to help this round.
		bool has_helper = party.heroes[party.active_hero].helper != null;

		if (has_helper) {
			text = text + party.heroes[party.active_hero].helper.name + " helps. ";
		}

		// Two six-sided dice give a result from 2 to 12.
		int roll = Roll(2);
		text = text + " Rolled " + roll + ". ";

		// For example, a roll of 7 plus skill 3 gives 10, which meets difficulty 9. The helper
		// bonus is tried only after a miss: a roll of 5 plus 3 gives 8, and adding 2 gives 10,
		// which passes.
		bool success = (roll + skill_val >= step.difficulty);
		if (success) {
			text += "Success!";
		} else {
			if ((has_helper) &&
			    (roll + skill_val + party.heroes[party.active_hero].helper.GetHelperBonus(
						party.heroes[party.active_hero], skill) >= step.difficulty)) {
				success = true;
				text = text + " Not enough, but " + party.heroes
					[party.active_hero].helper.name + " helped solve it!";
			}
		}
		narrator.Say(text);

		if (success) {
			step.passed = true;
			ui_dirty = true;
			// IsDone is true once every step is passed or bypassed.
			if (quest_book.active_challenge.IsDone()) {
				narrator.Say("Challenge passed! You win.");
				sound.Play("victory");
				// The delayed EndChallenge call is named by a string, so renaming that method
				// breaks it. The return skips advancing to the next hero while the challenge ends.
				Invoke("EndChallenge", 3);
				return;
			}
		} else {
			// A miss adds stress, and then the turn still moves on.
			FailChallenge();
		}
		StartChoiceForNextHero();
	}

	// ---------------------------------------------------------

	void FailChallenge()
	{
		Hero hero = party.heroes[party.active_hero];
		hero.TakeStress(2);
		// Unity's bool conversion of an Object is false for null or destroyed objects.
		if (hero.helper) {
			hero.helper.TakeStress(1, true);
		}
		ui_dirty = true;
	}

	// ---------------------------------------------------------

	void StartChoiceForNextHero(bool has_acted = true)
	{
		if (has_acted) {
			// Marking the hero as acted makes CycleToNextHero's search skip past it.
			party.heroes[party.active_hero].has_acted = true;
		}
		ui_dirty = true;
		panel_list.SetActive(false);

		Debug.Log("Switching to next hero.");
		// This returns false when no hero is both standing and yet to act. HandleEnemyTurn is then
		// invoked by name after 2 seconds.
		bool turn_continues = party.CycleToNextHero();
		if (turn_continues) {
			// This is called directly rather than through SetState, so the next hero is announced
			// at once, and its SetState shows the action panel on the next frame.
			StateHeroCycle();
		} else {
			Debug.Log("Turn has ended.");
			narrator.Say("Everyone has acted. End of turn.");
			Invoke("HandleEnemyTurn", 2);
		}
	}

	// ---------------------------------------------------------

	void HandleEnemyTurn()
	{
		Debug.Log("End of turn.");
		foreach (ChallengeStep s in quest_book.active_challenge.steps) {
			string text = string.Empty;

			// Give the step a chance at revenge.
			if ((s.passed) || (s.bypassed) || s.attack_power == 0) {
				continue;
			}
			text = text + s.desc + " attacks ";

			// Choose the target based on tactics.
			Hero hero;
			// Any attack_tactics value falls to the default. The integer Range excludes its upper
			// bound, which gives an index from 0 to Count-1, and a knocked-out hero can still be
			// chosen.
			switch (s.attack_tactics) {
				default:
					hero = party.heroes[UnityEngine.Random.Range(0, party.heroes.Count)];
					break;
			}
			text += hero.name;

			// Roll for damage (one to max power).
			int damage = UnityEngine.Random.Range(1, s.attack_power + 1);
			text = text + " for " + damage + " damage!";

			// TakeDamage returns false once health reaches 0 or below.
			bool still_standing = hero.TakeDamage(damage);
			if (!still_standing) {
				text = text + " " + hero.name + " is knocked out!";
				hero.ko = true;
			}
			narrator.Say(text);
		}
		ui_dirty = true;
		// EndTurn is invoked by name 3 seconds later so the narration can be read.
		Invoke("EndTurn", 3);
	}

	// ---------------------------------------------------------

	void EndTurn()
	{
		// Check quest round situation.
		if (quest_book.active_challenge.rounds != Challenge.NO_LIMIT) {
			// The decrement changes only the active copy. With 3 rounds, the narrator warns of the
			// last round after the second turn, and the quest fails after the third.
			quest_book.active_challenge.rounds--;
			if (quest_book.active_challenge.rounds == 0) {
				narrator.Say("You've failed the quest. Head back to town.");
				panel_actions.SetActive(false);
				button_failure.SetActive(true);
				return;
			} else if (quest_book.active_challenge.rounds == 1) {
				narrator.Say("Last round! Hurry!");
			}
		}

		ui_dirty = true;
		// The new round clears has_acted and helper again through StartRound.
		SetState(GAME_STATE.ROUND_START);
	}

	// ---------------------------------------------------------
	// Called in response to a player choice for which challenge step to solve.
	public void PickChallengeStepToAttack(int n)
	{
		panel_list.SetActive(false);
		Debug.Log("Picked step #" + n);

		// Only the step's main skill is used; the alternate fields are not read here.
		string skill = quest_book.active_challenge.steps[n].skill;
		AttackChallenge(party.heroes[party.active_hero], n, skill);
	}

	// Called in response to a player choice for which hero to help.
	public void PickAllyToHelp(int n)
	{
		Debug.Log("Picked an ally to help: " + party.heroes[n]);
		// The helper is stored on the hero being helped, pointing at the active hero, until
		// StartRound clears it.
		party.heroes[n].helper = party.heroes[party.active_hero];
		narrator.Say(party.heroes[party.active_hero].name + " will help " + party.heroes[n].name + ".");
		StartChoiceForNextHero();
	}

	// Called from both the victory panel and whichever challenge step we beat last.
	public void EndChallenge()
	{
		Debug.Log("End challenge");
		// quest_progress counts finished challenges. With 3 challenges, reaching 3 means victory.
		party.quest_progress++;

		int total_challenges = quest_book.active_quest.challenges.Count;

		if (party.quest_progress == total_challenges) {
			Debug.Log("Quest victory!");
			narrator.Say("Quest complete!");
			party.quests_completed++;
			panel_list.SetActive(false);
			button_victory.SetActive(true);

		} else {
			// The next challenge is set up with the same music and background rules as
			// OnLevelWasLoaded.
			quest_book.SetUpChallenge(party.quest_progress);
			string m = quest_book.active_challenge.music;
			Debug.Log("*** Music track: " + m);
			if (m != string.Empty) {
				music.Play(m);
			} else {
				music.Play("adventure");
			}
			string background_image = quest_book.active_challenge.background_image;
			if (background_image != string.Empty) {
				int image_index = int.Parse(background_image);
				background.sprite = backgrounds[image_index];
			}
			SetState(GAME_STATE.ROUND_START);
		}
	}

	// ---------------------------------------------------------

	void DestroyChoiceButtons(GameObject panel)
	{
		// Children are gathered first so the transform is not modified while it is being
		// enumerated.
		List<GameObject> l = new List<GameObject>();
		foreach (Transform buttonObj in panel.transform) {
			l.Add(buttonObj.gameObject);
		}
		foreach (GameObject buttonObj in l) {
			Destroy(buttonObj);
		}
	}

	// ---------------------------------------------------------
	// Just for debugging.
	void MakeButtonForSkill(GameObject panel, string skill, int value)
	{
		// This makes a label-only button such as "skill 4", with no click listener.
		Button button = Instantiate(prefab_button, transform.position, transform.rotation) as Button;
		button.name = "Button For " + skill;
		string text = skill + " " + value;

		// Passing false keeps the prefab's local layout values under the panel.
		button.transform.SetParent(panel.transform, false);
		
		Debug.Log("Made a new button: " + button.name + ", text: " + text);
		button.GetComponentInChildren<Text>().text = text;
	}

	void MakeButtonForChallengeStep(GameObject panel, int step_number, string desc, string skill, int difficulty)
	{
		Button button = Instantiate(prefab_button, transform.position, transform.rotation) as Button;
		button.name = "Button For " + skill;
		string text = desc + " (" + skill + " " + difficulty + ")";

		button.transform.SetParent(panel.transform, false);
		
		Debug.Log("Made a new button: " + button.name + ", text: " + text);
		button.GetComponentInChildren<Text>().text = text;
		// Clicking the button resolves that step for the active hero.
		button.onClick.AddListener(() => {PickChallengeStepToAttack(step_number);});
	}

	void MakeButtonForHero(GameObject panel, int hero_number)
	{
		Hero hero = party.heroes[hero_number];
		Button button = Instantiate(prefab_button, transform.position, transform.rotation) as Button;
		button.name = "Button For " + hero.name;
		button.GetComponentInChildren<Text>().text = hero.name;
		button.transform.SetParent(panel.transform, false);
		// Clicking the button makes the active hero help this ally.
		button.onClick.AddListener(() => {PickAllyToHelp(hero_number);} );
	}

	void MakeButtonForCancel(GameObject panel)
	{
		Button button = Instantiate(prefab_button, transform.position, transform.rotation) as Button;
		button.name = "Cancel";
		button.GetComponentInChildren<Text>().text = "(Cancel)";
		button.transform.SetParent(panel.transform, false);
		// Cancel returns to the action panel without using the hero's action.
		button.onClick.AddListener(() => {Cancel();} );
	}

	// -------------------------------------------------

	public void Reset()
	{
		// Objects that persist across scenes, such as the party, quest book and music player,
		// survive this load.
		Application.LoadLevel("Main");
	}

	public void GoToQuestVictoryScreen()
	{
		Application.LoadLevel("QuestOutroScreen");
	}

	public void GoToQuestFailureScreen()
	{
		// Failure sends the party back to the Town scene.
		Application.LoadLevel("Town");
	}

	// -------------------------------------------------

	void Cancel()
	{
		// The choice list closes and the action panel opens again with the same hero active.
		panel_list.SetActive(false);
		panel_actions.SetActive(true);
	}

	int Roll(int n_dice)
	{
		int total = 0;
		for (int i = 0; i < n_dice; i++) {
			// The integer Range excludes its upper bound, so each die gives 1 to 6.
			total += UnityEngine.Random.Range(1, 7); // D6s
		}
		return total;
	}
}
