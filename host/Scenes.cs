// The scene table, in build order: builds each scene's objects as the editor's scene files would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Each entry pairs the name that Engine.Play and Application.LoadLevel look up with the method
	/// that builds that scene. Engine.Build stores the entry's index as Application.loadedLevel, so
	/// moving an entry changes the level number that OnLevelWasLoaded receives. A name that is not
	/// in the table logs an error and builds nothing.
	/// </summary>
	public static readonly (string name, Action build)[] table = {
		("Main", MainScene),
		("Map Cycle", MapCycleScene),
		("Town", TownScene),
		("QuestSplashScreen", QuestSplashScene),
		("Adventure", AdventureScene),
		("QuestOutroScreen", QuestOutroScene),
	};

	// The Quest Book's data, from quests.json beside the host.
	public class QuestData
	{
		/// <summary>
		/// These are public fields, not properties, so the JSON keys must match these names for the
		/// deserializer to fill them.
		/// </summary>
		public List<Quest> quests_text;
		public List<Challenge> challenges_text;
	}

	public static QuestData LoadQuestData()
	{
		// The file is read and parsed again on every call, so each scene that calls this gets its
		// own fresh lists rather than objects shared with an earlier scene. A missing file throws
		// here.
		string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "quests.json"));
		// IncludeFields is needed because QuestData and its lists are made of public fields, which
		// System.Text.Json skips by default.
		return JsonSerializer.Deserialize<QuestData>(json, new JsonSerializerOptions { IncludeFields = true });
	}

	// ---------------------------------------------------------
	// Scenes.

	static void MainScene()
	{
		// Every parentless Make adds a root in call order, and that order is the hierarchy order
		// in which Host.Screen prints lines and numbers buttons, and in which Engine calls Awake,
		// Start and Update.
		TitleScreen title = Make("Title Screen").AddComponent<TitleScreen>();
		title.panel_about = Make("About Panel");
		Label("Text", title.panel_about.transform,
			"Three heroes take quests from the town and face their challenges in turns.\nClick anywhere to close.");
		// Hidden at the start; Host.Show skips an inactive object together with all its children,
		// so neither the panel nor its text is printed.
		title.panel_about.SetActive(false);
		MakeButton("Start", null, title.StartGame);
		MakeButton("About", null, title.About);
		TitleCubeSpin cube = Make("Title Cube").AddComponent<TitleCubeSpin>();
		// The Demo button hangs under the cube's object, so hiding or destroying that object takes
		// the button with it.
		MakeButton("Demo", cube.transform, cube.StartGame);
	}

	static void MapCycleScene()
	{
		// This scene calls no Persistent, so there is no Hero Party or Quest Book; its heroes go
		// under a plain Heroes object and straight into adventure.party, a list that AddComponent
		// has already filled in through Engine.FillDefaults.
		Adventure adventure = Make("Adventure").AddComponent<Adventure>();
		Transform heroes = Make("Heroes").transform;
		adventure.party.AddRange(MakeHeroes(heroes));
		QuestData data = LoadQuestData();
		// Both names must match challenges in quests.json.
		adventure.challenge = data.challenges_text.Find(c => c.name == "Gather Herbs").GetCopy();
		adventure.other_demo_challenge = data.challenges_text.Find(c => c.name == "Brew the Potion").GetCopy();
		adventure.t_title = Label("Title", null);
		adventure.t_description = Label("Description", null);
		adventure.panel_hero1 = HeroPanel("Hero Panel 1");
		adventure.panel_hero2 = HeroPanel("Hero Panel 2");
		adventure.panel_hero3 = HeroPanel("Hero Panel 3");
		adventure.t_narration = Label("Narration", null);
		adventure.panel_buttons = Make("Action Panel");
		MakeButton("Strike", adventure.panel_buttons.transform, adventure.StrikeButtonPressed);
		MakeButton("Help", adventure.panel_buttons.transform, adventure.HelpButtonPressed);
		MakeButton("Rest", adventure.panel_buttons.transform, adventure.RestButtonPressed);
		adventure.panel_list = Make("List Panel");
		// The button template is taken out of the roots, so it is never printed or numbered on
		// screen.
		adventure.prefab_button = PrefabButton();
	}

	static void TownScene()
	{
		// Persistent runs first, so its objects come before the scene's own in hierarchy order.
		// After a load, roots kept by DontDestroyOnLoad survive LoadNow as well, so both the kept
		// objects and these fresh copies are among the roots.
		Persistent();
		TownManager town = Make("Town Manager").AddComponent<TownManager>();
		// The panel leaves the roots before its children are made; each child then leaves the
		// roots too when SetParent attaches it, so the whole template stays out of the scene.
		town.prefab_quest = Engine.MakePrefab(Make("Quest Panel"));
		Label("Name", town.prefab_quest.transform);
		Label("Description", town.prefab_quest.transform);
		Label("Difficulty", town.prefab_quest.transform);
		MakeButton("Start", town.prefab_quest.transform, null);
		Label("Party Info Text", null);
		Make("Quests Panel");
		SceneFade fade = Make("Scene Fade").AddComponent<SceneFade>();
		fade.gameObject.AddComponent<Image>();
		// The lambda captures fade, so clicking Title calls FadeOutToScene("Main") on this scene's
		// fade object.
		MakeButton("Title", null, () => fade.FadeOutToScene("Main"));
	}

	static void QuestSplashScene()
	{
		Persistent();
		QuestSplashScreen splash = Make("Quest Splash Screen").AddComponent<QuestSplashScreen>();
		splash.quest_title = Label("Quest Title", splash.transform);
		// hero_images already holds an empty list here, because AddComponent runs
		// Engine.FillDefaults, which gives a null public List field a new list.
		HeroImages(splash.hero_images, splash.transform);
		MakeButton("Get Going", null, splash.GetGoing);
		MakeButton("Cancel", null, splash.Cancel);
	}

	static void AdventureScene()
	{
		Persistent();
		AdventureManager adventure = Make("Adventure Manager").AddComponent<AdventureManager>();
		adventure.background = Make("Background").AddComponent<Image>();
		// The backgrounds list exists for the same reason. Each sprite is only a name, and that
		// name is what Host.Show prints, as "garden background" is in the tests.
		adventure.backgrounds.Add(Blank("garden background"));
		adventure.backgrounds.Add(Blank("workshop background"));
		adventure.backgrounds.Add(Blank("cave background"));

		Transform challenge = Make("Challenge Panel").transform;
		Label("Text", Make("Challenge Name", challenge).transform);
		Label("Challenge Description", challenge);
		Label("Challenge Rounds", challenge);
		Make("Challenge Steps Holder", challenge);
		adventure.prefab_challenge_step = Engine.MakePrefab(Make("Challenge Step"));
		// With a Toggle on the template, Host.Show prints each cloned step as "[ ]" or "[x]"
		// followed by its Label's text. It then stops at that object without printing the Label
		// again.
		adventure.prefab_challenge_step.AddComponent<Toggle>();
		Label("Label", adventure.prefab_challenge_step.transform);

		adventure.hero_displays = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			adventure.hero_displays[i] = HeroDisplay("Hero Display " + (i + 1));
		}
		// AddComponent<Text>().gameObject is the same Narration Text object, so the Text and the
		// NarrationBox share one object.
		Make("Narration Text").AddComponent<Text>().gameObject.AddComponent<NarrationBox>();

		adventure.panel_actions = Make("Action Panel");
		MakeButton("Strike", adventure.panel_actions.transform, adventure.StrikeButtonPressed);
		MakeButton("Help", adventure.panel_actions.transform, adventure.HelpButtonPressed);
		MakeButton("Rest", adventure.panel_actions.transform, adventure.RestButtonPressed);
		MakeButton("Wait", adventure.panel_actions.transform, adventure.WaitButtonPressed);
		adventure.panel_list = Make("List Panel");
		adventure.prefab_button = PrefabButton();
		adventure.button_victory = MakeButton("Victory!", null, adventure.GoToQuestVictoryScreen).gameObject;
		// Victory! and Back to Town start hidden. Since Show numbers only visible buttons, Reset
		// is [5] after Strike, Help, Rest and Wait until one of them appears.
		adventure.button_victory.SetActive(false);
		adventure.button_failure = MakeButton("Back to Town", null, adventure.GoToQuestFailureScreen).gameObject;
		adventure.button_failure.SetActive(false);
		MakeButton("Reset", null, adventure.Reset);
	}

	static void QuestOutroScene()
	{
		Persistent();
		QuestOutroScreen outro = Make("Quest Outro Screen").AddComponent<QuestOutroScreen>();
		outro.quest_title = Label("Title", outro.transform, "Home again, with tales to tell.");
		HeroImages(outro.hero_images, outro.transform);
		MakeButton("Get Going", null, outro.GetGoing);
	}

	// ---------------------------------------------------------
	// The persistent objects, in every scene that uses them.

	static void Persistent()
	{
		Party party = Make("Hero Party").AddComponent<Party>();
		// The returned list is dropped; here the heroes exist only as children of Hero Party.
		MakeHeroes(party.transform);

		QuestBook book = Make("Quest Book").AddComponent<QuestBook>();
		QuestData data = LoadQuestData();
		book.quests_text = data.quests_text;
		book.challenges_text = data.challenges_text;

		GameObject sound_player = Make("Sound Player");
		sound_player.AddComponent<AudioSource>();
		SoundPlayer sound = sound_player.AddComponent<SoundPlayer>();
		sound.pick_move = Clip("pick_move");
		sound.hero_hurt = Clip("hero_hurt");
		sound.foe_hurt = Clip("foe_hurt");
		sound.echo = Clip("echo");
		sound.win = Clip("win");
		// Each clip is a named blank. The AudioSource stub prints "♪ " and the clip's name when
		// played, which is what the tests look for.
		sound.lose = Clip("lose");

		GameObject music_player = Make("Music Player");
		music_player.AddComponent<AudioSource>();
		MusicPlayer music = music_player.AddComponent<MusicPlayer>();
		music.music_town = Clip("music_town");
		music.music_adventure = Clip("music_adventure");
		music.music_battle = Clip("music_battle");
	}

	static List<Hero> MakeHeroes(Transform parent)
	{
		// Child order is Brann, Lyra, Tobin, and the tests index the heroes 0 to 2 in this order.
		return new List<Hero> {
			MakeHero(parent, "Brann", MOOD.BRAVE, new[] { "Might", "Lore" }, new[] { 4, 1 }),
			MakeHero(parent, "Lyra", MOOD.CAREFUL, new[] { "Stealth", "Lore" }, new[] { 3, 3 }),
			MakeHero(parent, "Tobin", MOOD.CHEERFUL, new[] { "Charm", "Might" }, new[] { 4, 2 }),
		};
	}

	static Hero MakeHero(Transform parent, string name, MOOD mood, string[] skills, int[] values)
	{
		Hero hero = Make(name, parent).AddComponent<Hero>();
		hero.mood = mood;
		hero.skill_names.AddRange(skills);
		// Names and values are parallel lists matched by index: Brann gets Might 4 and Lore 1,
		// shown on screen as "Skills: Might 4, Lore 1".
		hero.skill_values.AddRange(values);
		hero.portrait = Blank(name + " portrait");
		return hero;
	}

	// ---------------------------------------------------------
	// Parts.

	static GameObject Make(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			// new GameObject always adds itself to the roots; SetParent moves it from there into
			// the parent's children, so only parentless objects stay roots.
			go.transform.SetParent(parent);
		}
		return go;
	}

	/// <summary>
	/// With the default empty text, Host.Show prints no line for the label until something fills
	/// it.
	/// </summary>
	static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Make(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static Button MakeButton(string label, Transform parent, UnityAction call)
	{
		Button button = Make(label, parent).AddComponent<Button>();
		Label("Text", button.transform, label);
		// A null call leaves the button with no listener, as the templates use.
		if (call != null) {
			button.onClick.AddListener(call);
		}
		return button;
	}

	static Button PrefabButton()
	{
		Button button = MakeButton("Button", null, null);
		// The returned Button sits on the template itself, which is now out of the roots.
		Engine.MakePrefab(button.gameObject);
		return button;
	}

	static Sprite Blank(string name)
	{
		return new Sprite { name = name };
	}

	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	static void HeroImages(List<Image> images, Transform parent)
	{
		for (int i = 1; i <= 3; i++) {
			images.Add(Make("Hero Image " + i, parent).AddComponent<Image>());
		}
	}

	// Children Name and Skills, as Adventure.UpdatePartyStatus reads them.
	static GameObject HeroPanel(string name)
	{
		GameObject panel = Make(name);
		Label("Name", panel.transform);
		// These child names are the ones read by name, so renaming one breaks that lookup.
		Label("Skills", panel.transform);
		return panel;
	}

	// The child layout that AdventureManager.UpdatePartyUI reads.
	static GameObject HeroDisplay(string name)
	{
		GameObject display = Make(name);
		Label("Skills", display.transform);
		Transform portrait_and_name = Make("Portrait", display.transform).transform;
		// The Portrait and Portrait Mask images get no sprite here, so Show prints nothing for
		// them until a sprite is set.
		portrait_and_name.gameObject.AddComponent<Image>();
		Make("Portrait Mask", portrait_and_name).AddComponent<Image>();
		Transform is_active_and_name = Make("Active And Name", portrait_and_name).transform;
		// The marker starts with ">>" and so prints unless hidden.
		Label("Active Marker", is_active_and_name, ">>");
		Label("Name", is_active_and_name);
		Bar("Health", display.transform);
		Bar("Stress", display.transform);
		return display;
	}

	static void Bar(string name, Transform parent)
	{
		Transform bar = Make(name, parent).transform;
		// Show ignores Slider, so on screen a bar is only its Label's line, such as "Health:
		// 10/10".
		bar.gameObject.AddComponent<Slider>();
		Make("Background", bar);
		Make("Fill Area", bar);
		Make("Handle Slide Area", bar);
		Label("Label", bar);
	}
}
