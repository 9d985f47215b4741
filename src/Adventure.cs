/*
 * Runs one challenge as a small state machine driven from Update and from UI button callbacks.
 * Update runs each new state's handler once, moving from the intro to round start, the hero's turn
 * and the action pick. From there the action buttons hand control to StrikeButtonPressed,
 * HelpButtonPressed or RestButtonPressed, which fill panel_list with choice buttons whose
 * listeners call the Pick methods. Every finished action goes through StartChoiceForNextHero,
 * which passes play to the next able hero or, once all have acted, schedules HandleEnemyTurn and
 * then EndTurn with Invoke delays. The shared flags state_changed and ui_dirty tell Update when to
 * run a handler or redraw the texts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Adventure : MonoBehaviour {

	// External variables
	public List<Hero> party;
	public int current_hero; // Which party member is currently acting.
	private GAME_STATE state = GAME_STATE.INTRO;
	public Challenge challenge;
	public Challenge other_demo_challenge;

	// UI variables
	public Text t_title;
	public Text t_description;
	public Text t_narration;
	public GameObject panel_buttons;
	public GameObject panel_list;
	public GameObject panel_hero1, panel_hero2, panel_hero3;
	public Button prefab_button; 

	//Used to track state of controls in the UI.
	private bool state_changed = true; 
	/// <summary>
	/// Both flags start true, so the first frame draws the panels and runs StateIntro; ui_dirty
	/// asks for a redraw, state_changed asks for one run of the current state's handler.
	/// </summary>
	private bool ui_dirty = true;

	private enum GAME_STATE {
		INTRO,
		ROUND_START,
		HERO_CYCLE,
		HERO_PICKACTION,
		HERO_PICKTARGET,
		DONE
	};

	// Input numbers for player decisions
	private static Dictionary<string, int> ai;

	// Use this for initialization
	void Start () {
	
		// Before starting, make sure the menus are off.
		panel_buttons.SetActive(false);
		panel_list.SetActive(false); 

		// Random.Range with ints excludes the upper bound, so this gives 0 or 1 and the second
		// demo challenge is picked about half the time.
		if (Random.Range (0, 2) == 1) {
			challenge = other_demo_challenge;
		}

	}

	//Update the screen so that it's showing the correct format to the player.
	void UpdateChallengeStatus () {

		t_title.text = challenge.name;

		// The description is rebuilt from scratch on each call, so repeated refreshes don't pile
		// up text.
		t_description.text = challenge.description + "\n";
		// A rounds value of NO_LIMIT means no turn limit, so the count is left out; EndTurn uses
		// the same marker.
		if (challenge.rounds != Challenge.NO_LIMIT) {
			t_description.text += "You have " + challenge.rounds.ToString() + " turns. ";
		}
		t_description.text += "Challenge steps:";
		foreach(ChallengeStep step in challenge.steps) {
			// Each step becomes a line like "-desc (skill difficulty)", with (Passed) or
			// (Bypassed) appended when those flags are set.
			t_description.text += "\n-" + step.description + " (" + step.skill + " " + step.difficulty.ToString() + ")";
			if (step.passed) {
				t_description.text += "(Passed)";
			}
			if (step.bypassed) {
				t_description.text += "(Bypassed)";
			}
		}
	}
	

	//Update the party status panel.
	void UpdatePartyStatus () {

		// Reads party indexes 0 to 2 directly, so the party needs at least three heroes and only
		// the first three are shown; each panel needs children named Name and Skills.
		panel_hero1.transform.FindChild("Name").GetComponent<Text>().text = party[0].name;
		panel_hero1.transform.FindChild ("Skills").GetComponent<Text>().text = party[0].ListSkills () + party[0].ShowStatus ();

		panel_hero2.transform.FindChild("Name").GetComponent<Text>().text = party[1].name;
		panel_hero2.transform.FindChild ("Skills").GetComponent<Text>().text = party[1].ListSkills () + party[1].ShowStatus ();

		panel_hero3.transform.FindChild("Name").GetComponent<Text>().text = party[2].name;
		panel_hero3.transform.FindChild ("Skills").GetComponent<Text>().text = party[2].ListSkills () + party[2].ShowStatus ();
	}



	/// <summary>
	/// Setting state alone does nothing; the state_changed flag is what makes Update run the new
	/// state's handler on the next frame.
	/// </summary>
	void SetState(GAME_STATE s) {
		state = s;
		state_changed = true;
		Debug.Log ("State: " + s.ToString());
	}

	void StateIntro() {

		UpdateChallengeStatus ();
		UpdatePartyStatus ();

		SetState(GAME_STATE.ROUND_START);
	}

	void StateRoundStart() {

		// Always start ith the first hero.
		current_hero = 0;
		// If the first hero is knocked out, this steps forward to the first one still standing;
		// the loop stops at the last index, so with everyone knocked out current_hero ends on the
		// last hero and the challenge is lost.
		if (party[0].ko) {
			//Advance to the next non-KO'd hero.
			while (current_hero < party.Count - 1 && party[current_hero].ko) {
				current_hero++;
			}
			if (party[current_hero].ko) {
				t_narration.text = "You fail! Resetting in 5 seconds.";
				Invoke("Reset", 5.0f);
				return;
			}
		}


		// Clearing helper each round means help offered in one round does not carry over to the
		// next.
		foreach(Hero hero in party) {
			hero.has_acted = false;
			hero.helper = null;
		}

		SetState(GAME_STATE.HERO_CYCLE);

	}

	void StateHeroCycle() {

		t_narration.text = party[current_hero].name + "'s turn.";

		SetState(GAME_STATE.HERO_PICKACTION);
	}

	void StateHeroPickAction() {

		// The state machine idles here; from now on the action buttons drive play until EndTurn
		// sets ROUND_START again.
		panel_buttons.SetActive(true);
	}

	// Called when the solve button is pressed
	public void StrikeButtonPressed() {

		Debug.Log("strike");

		Debug.Log(panel_list.transform.childCount);

		// Unity's Destroy takes effect at the end of the frame, so the old buttons still count as
		// children in the logs right after this call.
		DestroyChoiceButtons(panel_list);

		Debug.Log(panel_list.transform.childCount);

		panel_buttons.SetActive(false);
		panel_list.SetActive(true);

		// Create a button for each open challenge step.
		int n = 0;
		// n counts every step, including closed ones, so the index given to each button matches
		// its position in challenge.steps.
		foreach(ChallengeStep step in challenge.steps) {

			Debug.Log(step.desc);
			Debug.Log(step.passed);

			if (!step.passed && !step.bypassed) {
				MakeButtonForChallengeStep(panel_list, n, step.desc, step.skill, step.difficulty);
			}
			n++;
		}


		MakeButtonForCancel(panel_list); 

		Debug.Log(panel_list.transform.childCount);

		t_narration.text = party[current_hero].name + " tries to solve the problem...";
	}

	public void HelpButtonPressed() {
		Debug.Log ("help");

		panel_buttons.SetActive (false);
		panel_list.SetActive (true); 

		DestroyChoiceButtons (panel_list);


		for (int n = 0; n < party.Count; n++) {

			// Skips the current hero, anyone who has acted, anyone who already has a helper and
			// knocked-out heroes, so each hero gets help from at most one ally per round.
			Hero hero = party[n];

			// Make a button for each available member, unless it's busy.
			if (n==current_hero || hero.has_acted || hero.helper || hero.ko) {
				continue;
			}

			MakeButtonForHero (panel_list, n);
		}

		MakeButtonForCancel(panel_list); 




	}

	public void RestButtonPressed() {
		Debug.Log ("rest");
		// Resting spends the hero's action; ui_dirty makes Update redraw the party panel.
		party [current_hero].ReduceStress (0);
		ui_dirty = true;
		StartChoiceForNextHero (true);
	}

	public void PickSkill(string skill) {

		Debug.Log ("Picked skill: " + skill);
		panel_list.SetActive(false); 
	}

	public void PickChallengeStepToAttack(int n) {

		panel_list.SetActive(false); 

		Debug.Log ("Picked step #" + n.ToString());

		// Strike the challenge.
		string skill = challenge.steps [n].skill;
		// The step's own skill is used, so the player picks a step rather than a skill.
		AttackChallenge (party [current_hero], n, skill);
	}

	public void PickAllyToHelp(int n) {

		Debug.Log ("Picked an ally to help: " + party[n]);

		// The helper is stored on the ally being helped, and the ally's later strike reads it in
		// AttackChallenge; the helping hero's action is spent now.
		party [n].helper = party [current_hero];

		t_narration.text = party[current_hero].name + " will help " + party[n].name + ".";

		StartChoiceForNextHero (true);

	}


	bool CheckForVictory() {

		bool victory = true;
		// Victory needs every step passed or bypassed; an empty step list counts as a win.
		foreach (ChallengeStep step in challenge.steps) {
			if (!step.passed && !step.bypassed) {
				victory = false;
				break;
			} 
		}

		if (victory) {
			Debug.Log ("Victory!");
			return true;
		}

		return false;


	}

	void AttackChallenge(Hero hero, int which_step, string skill) {

		// Success depends on the roll plus skill_level against the step's difficulty, plus any
		// helper bonus.
		int skill_level = hero.GetSkill(skill);
		ChallengeStep step = challenge.steps [which_step];

		Debug.Log (hero.name + " uses " + skill + "(" + skill_level +") against the challenge!");

		string msg = hero.name + " uses " + skill + " against \"" + challenge.steps[which_step].desc + "\". ";

		bool help = party [current_hero].helper != null;
		if (help) {
			msg += party [current_hero].helper.name + " helps. ";
		}

		// Two six-sided dice give 2 to 12. For example, with skill 1 and difficulty 10 a roll of 7
		// fails alone, but with a helper bonus of 2 the sum 10 passes through the second branch.
		int roll = Roll (2);
		msg += " Rolled " + roll.ToString() + ". ";

		bool is_pass = false;

		if (roll + skill_level >= step.difficulty) {
			is_pass = true;
			msg += "Success!";
		}
		else if (help && roll + skill_level + party[current_hero].helper.GetHelperBonus(party[current_hero], skill) >= step.difficulty) {
			is_pass = true;
			msg += " Not enough, but " + party[current_hero].helper.name + " helped solve it!";
		}



		// If the attempt succeeded..
		if (is_pass) {

			// Note that this has been passed
			step.passed = true;

			// Update the status of the challenge box on the screen.
			UpdateChallengeStatus();

			// Now check if the challenge is won.
			is_pass = CheckForVictory();

			if (is_pass) {
				msg += "\nChallenge passed! You win.";
			}

		} else {
			msg += "Failure!";
			FailChallenge ();
		}

		t_narration.text = msg;

		// is_pass now means the whole challenge is won; after a win nothing advances the turn and
		// both panels stay hidden, while a passed step or a failure spends the hero's action.
		if (!is_pass) {
			StartChoiceForNextHero (true);
		}

	}

	void FailChallenge() {
		Hero hero = party [current_hero];
		// A failed attempt gives the acting hero 2 stress and its helper 1.
		hero.TakeStress (2, false);
		if (hero.helper) {
			hero.helper.TakeStress(1, true);
		}

		UpdatePartyStatus ();
	}

	void StartChoiceForNextHero(bool has_acted = true) {

		if (has_acted) {
			party [current_hero].has_acted = true;
		}

		// Turn off the menu.
		panel_list.SetActive (false);

		// Find out if everyone has taken an action. Go to the next state only if they have all been used.
		bool everyone = true;
		// The round ends only when every hero still standing has acted; knocked-out heroes never
		// hold it up.
		foreach (Hero hero in party) {
			if (!hero.has_acted && !hero.ko) {
				everyone = false;
				break;
			}
		}
	
		if (everyone) {
			Debug.Log ("Turn has ended.");
			t_narration.text += "\nEveryone has acted. End of turn.";
			// Invoke calls the method by name after the delay, so renaming HandleEnemyTurn or
			// EndTurn without updating these strings breaks the turn cycle silently.
			Invoke ("HandleEnemyTurn", 2.0f);
		} else {

			// Find the next person to act
			Debug.Log ("Switching to next hero.");
			// Wraps from the last index back to 0; this ends because the check above found at
			// least one hero who has neither acted nor been knocked out.
			while (party[current_hero].has_acted || party[current_hero].ko) {
				Debug.Log (party[current_hero].name + ": " + party[current_hero].has_acted);
				current_hero++;
				if (current_hero == party.Count)
					current_hero = 0;
			}

			t_narration.text += "\n" + party[current_hero].name + "'s turn.";
			// The action buttons are shown directly rather than through a state change, so the
			// next hero's turn skips StateHeroCycle.
			panel_buttons.SetActive(true);

		}
	}

	//The enemy initiative.
	void HandleEnemyTurn() {

		Debug.Log ("End of turn.");

		string msg = string.Empty;
		foreach(ChallengeStep step in challenge.steps) {
			// Closed steps and steps with attack_power 0 never attack.
			if (step.passed || step.bypassed || step.attack_power == 0) {
				continue;
			}
			msg += step.desc + " attacks ";

			Hero targeted;

			switch (step.attack_tactics) {
			default:
				// Every tactics value falls to the default, a random party member, which can be a
				// hero already knocked out.
				targeted = party[Random.Range(0, party.Count)];
				break;
			}

			msg += targeted.name;

			// The int upper bound is exclusive, so damage runs from 1 to attack_power; a power of
			// 3 gives 1, 2 or 3.
			int damage = Random.Range (1, step.attack_power + 1);

			msg += " for " + damage.ToString () + " damage!";

			// TakeDamage returns false when the hero goes down, and ko is then set here.
			bool alive = targeted.TakeDamage (damage);
			if (!alive) {
				msg += " " + targeted.name + " is knocked out!";
				targeted.ko = true;
			}

			msg += "\n";
		}

		t_narration.text = msg;
		ui_dirty = true;

		Invoke ("EndTurn", 3.0f);

	}

	void EndTurn() {

		t_narration.text = string.Empty;
		// Rounds are counted only when a limit is set, and the count lives on the challenge
		// itself; with 3 rounds the third EndTurn brings it to 0 and triggers the loss instead of
		// a new round.
		if (challenge.rounds != Challenge.NO_LIMIT) {
			challenge.rounds--;
			if (challenge.rounds == 0) {
				t_narration.text = "You fail! Resetting in 5 seconds.";
				Invoke("Reset", 5.0f);
				return;
			}
		}

		UpdateChallengeStatus ();
		SetState (GAME_STATE.ROUND_START);

	}

	public void Reset() {
		// Reloads the scene named Main to start over.
		Application.LoadLevel("Main");
	}

	// Called by the cancel button.
	void Cancel() {
		// Going back to the action buttons spends nothing, so the hero can choose again.
		panel_list.SetActive(false);
		panel_buttons.SetActive (true);
	}

	int Roll(int n_dice) {

		int result = 0;
		for (int n = 0; n< n_dice; n++) {
			// Random.Range with ints excludes 7, so each die gives 1 to 6.
			result += Random.Range (1, 7);
		}
		return result;
	}

	// Update is called once per frame
	void Update () {

		// The redraw runs before the state handler, so a handler that sets ui_dirty is drawn on
		// the next frame.
		if (ui_dirty) {
			ui_dirty = false;
			UpdateChallengeStatus();
			UpdatePartyStatus ();
		}


		// Our lame finite state machine. Once the state is updated, this will
		// call the function for the new state exactly once.
		if (state_changed) {
			state_changed = false;

			// Only these four states have handlers; any other state runs nothing here.
			switch(state) {
			case GAME_STATE.INTRO:            StateIntro(); break;
			case GAME_STATE.ROUND_START:      StateRoundStart(); break;
			case GAME_STATE.HERO_CYCLE:       StateHeroCycle(); break;
			case GAME_STATE.HERO_PICKACTION:  StateHeroPickAction(); break;
			}

		}

	}

	void DestroyChoiceButtons(GameObject panel) {

		// First make a list of the children, so we don't iterate over
		// objects that no longer exist.
		var objects = new List<GameObject>();

		// Make a list of children.
		foreach (Transform tr in panel.transform) {
			objects.Add (tr.gameObject);
		}

		// Destroy the children.
		foreach(var obj in objects) {
			Destroy(obj);
		}
	}

	void MakeButtonForSkill(GameObject panel, string skill, int value) {

		// Each button maker clones prefab_button and parents it with worldPositionStays false, so
		// the panel's layout sets the button's place rather than this object's transform.
		Button newButton = Instantiate(prefab_button, transform.position, transform.rotation) as Button;
		newButton.name = "Button For " + skill;
		string text = skill + " " + value.ToString();

		// Make the panel the parent of the button..
		newButton.transform.SetParent (panel.transform, false);

		Debug.Log ("Made a new button: " + newButton.name + ", text: " + text);

		newButton.GetComponentInChildren<Text>().text = text;
		// The lambda captures the parameter, so each button keeps its own skill value.
		newButton.onClick.AddListener(() => { PickSkill(skill); });
	}

	void MakeButtonForChallengeStep (GameObject panel, int step_number, string desc, string skill, int difficulty) {
		Button newButton = Instantiate(prefab_button, transform.position, transform.rotation) as Button;
		newButton.name = "Button For " + skill;
		string text = desc + " (" + skill + " " + difficulty.ToString() + ")";

		// Make the panel the parent of the button..
		newButton.transform.SetParent (panel.transform, false);

		Debug.Log ("Made a new button: " + newButton.name + ", text: " + text);

		newButton.GetComponentInChildren<Text>().text = text;
		// step_number is a per-call parameter, so each listener keeps its own step index.
		newButton.onClick.AddListener(() => { PickChallengeStepToAttack(step_number); });
	}

	void MakeButtonForHero(GameObject panel, int hero_number) {
		Hero hero = party [hero_number];
		Button newButton = Instantiate(prefab_button, transform.position, transform.rotation) as Button;
		newButton.name = "Button For " + hero.name;
		newButton.GetComponentInChildren<Text>().text = hero.name;

		// Make the panel the parent of the button..
		newButton.transform.SetParent (panel.transform, false);

		// Add a listener for the onclick event that calls our function and passes the hero number.
		newButton.onClick.AddListener(() => { PickAllyToHelp(hero_number); });

	}

	void MakeButtonForCancel(GameObject panel) {
		Button newButton = Instantiate(prefab_button, transform.position, transform.rotation) as Button;
		newButton.name = "Cancel";
		newButton.GetComponentInChildren<Text>().text = "(Cancel)";

		// Make the panel the parent of the button..
		newButton.transform.SetParent (panel.transform, false);

		newButton.onClick.AddListener(() => { Cancel(); });

	}
}
