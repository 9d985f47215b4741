// Scenes Adventure and QuestOutroScreen: a quest's challenges played in turns.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AdventureTests
{
	/// <summary>
	/// Read anew on each use, so after the Adventure moves on to its next challenge this gives the
	/// new one; the second WinChallenge relies on that.
	/// </summary>
	static Challenge Challenge { get { return Game.Find<QuestBook>("Quest Book").active_challenge; } }
	static List<Hero> Heroes { get { return Game.Find<Party>("Hero Party").heroes; } }

	static string Narration { get { return Game.Find<UnityEngine.UI.Text>("Narration Text").text; } }

	[Fact]
	public void EnteringSetsUpTheFirstChallenge()
	{
		Game.EnterAdventure();
		string screen = Game.Screen;
		// Only Brann's ">>" appears, so the marker shows just for the hero whose turn it is.
		Assert.StartsWith("== Adventure ==\ngarden background\nGather Herbs\nThe recipe needs fresh herbs from the old garden.\n" +
			"No Time Limit\n[ ] Find the silverleaf (Lore 6)\n[ ] Chase off the garden goose (Might 5)\n" +
			"Skills: Might 4, Lore 1\nBrave\nBrann portrait\n>>\nBrann\nHealth: 10/10\nStress: 0/10\n" +
			"Skills: Stealth 3, Lore 3\nCareful\nLyra portrait\nLyra\n", screen);
		// Victory! and Back to Town are hidden, so Reset takes number 5.
		Assert.EndsWith("Brann's turn.\n[1] Strike\n[2] Help\n[3] Rest\n[4] Wait\n[5] Reset\n", screen);
		Assert.Contains("♪ music_adventure\n", Game.output.ToString());
	}

	[Fact]
	public void StrikeTicksAStepOnSuccessAndGivesStressOnFailure()
	{
		Game.EnterAdventure();
		// The dice top out at 12: only Brann's skill passes 13.
		Heroes[0].skills["Lore"] = 11;
		Challenge.steps[0].difficulty = 13;
		Game.Click("Strike");
		// The strike menu lists each open step with its skill and difficulty, then a Cancel entry.
		Assert.Contains("[1] Silverleaf (Lore 13)\n[2] Garden goose (Might 5)\n[3] (Cancel)\n", Game.Screen);
		Game.Click("Silverleaf");
		Assert.Contains("[x] Find the silverleaf (Lore 13)\n", Game.Screen);
		Assert.Contains("Lyra's turn.", Narration);

		Game.Click("Help");
		Assert.Contains("[1] Tobin\n[2] (Cancel)\n", Game.Screen);
		Game.Click("Tobin");
		// The difficulty is raised after Tobin chose his helper and before his strike, so this
		// strike is the one that fails.
		Challenge.steps[1].difficulty = 20;
		Game.Click("Strike");
		Game.Click("Garden goose");
		Assert.Contains("Tobin uses Might against \"Garden goose\". Lyra helps.", Narration);
		Assert.Equal(new[] { 0, 1, 2 }, Heroes.ConvertAll(h => h.stress));
	}

	[Fact]
	public void TheHelpersBonusCanSolveAStep()
	{
		// With Lyra's Lore 3, rolls of 2 and 3 pass difficulty 7 only with the bonus: play until one comes.
		string narration = string.Empty;
		// The roll is random, so each try starts the scene afresh; 300 tries bound the loop if the
		// bonus case never comes.
		for (int tries = 0; !narration.Contains("Not enough, but Brann helped solve it!"); tries++) {
			Assert.True(tries < 300);
			Game.Start("Adventure");
			Game.Click("Help");
			Game.Click("Lyra");
			Challenge.steps[0].difficulty = 7;
			Game.Click("Strike");
			Game.Click("Silverleaf");
			// Every try must pass the step, so only the narration tells a plain pass from a pass
			// won by the bonus.
			Assert.True(Challenge.steps[0].passed);
			narration = Narration;
		}
	}

	[Fact]
	public void RestWaitAndCancel()
	{
		Game.EnterAdventure();
		Heroes[0].stress = 3;
		Heroes[1].stress = 1;
		Game.Click("Strike");
		Game.Click("(Cancel)");
		Assert.EndsWith("[1] Strike\n[2] Help\n[3] Rest\n[4] Wait\n[5] Reset\n", Game.Screen);
		Game.Click("Wait");
		Assert.Contains("Lyra's turn.", Narration);
		// Wait passes the turn without marking Brann as acted, so after Lyra and Tobin rest the
		// turn comes back to him.
		Assert.False(Heroes[0].has_acted);
		Game.Click("Rest");
		Game.Click("Rest");
		Assert.Contains("Brann's turn.", Narration);
		Game.Click("Rest");
		// Brann goes from 3 to 1 and Lyra from 1 to 0, so Rest is expected to lower stress but
		// never below zero.
		Assert.Equal(new[] { 1, 0, 0 }, Heroes.ConvertAll(h => h.stress));
	}

	[Fact]
	public void AKnockedOutHeroIsSkipped()
	{
		Game.EnterAdventure();
		Heroes[1].ko = true;
		Game.Click("Rest");
		Assert.EndsWith("Tobin's turn.\n", Narration);
		Game.Click("Help");
		// Brann has acted and Lyra is knocked out, so Help offers no one but Cancel.
		Assert.Contains("[1] (Cancel)\n", Game.Screen);
	}

	[Fact]
	public void AKnockedOutPartyIsSentBackToTown()
	{
		Game.EnterAdventure();
		Heroes.ForEach(h => h.ko = true);
		Game.Click("Rest");
		Assert.Contains("Your party has been defeated. Head back to town.", Narration);
		Assert.EndsWith("town.\n[1] Back to Town\n[2] Reset\n", Game.Screen);
	}

	[Fact]
	public void OpenStepsStrikeBackAndTheRoundsRunOut()
	{
		Game.EnterAdventure();
		Challenge.rounds = 2;
		foreach (Hero h in Heroes) {
			h.health = 1;
		}
		Game.Click("Rest", false);
		Game.Click("Rest", false);
		Game.Click("Rest", false);
		Assert.EndsWith("Everyone has acted. End of turn.\n", Narration);
		Game.Seconds(2);
		// The \1 backreference requires the hero knocked out to be the same one the goose
		// attacked.
		Assert.Matches("Garden goose attacks (Brann|Lyra|Tobin) for 1 damage! \\1 is knocked out!\n$", Narration);
		Game.Seconds(3);
		Assert.Contains("Last round! Hurry!", Narration);
		// RunOn lets time run until nothing is pending and the screen stays still, so the screen
		// reflects the finished round.
		Host.RunOn();
		Assert.Contains("Health: 0/10\n", Game.Screen);
		// Rounds started at 2 and one round has ended.
		Assert.Contains("Rounds Left: 1\n", Game.Screen);
		Game.Click("Rest");
		Game.Click("Rest");
		Assert.Contains("You've failed the quest. Head back to town.", Narration);
		Game.Click("Back to Town");
		Assert.Equal("Town", Application.loadedLevelName);
	}

	[Fact]
	public void WinningEveryChallengeCompletesTheQuest()
	{
		Game.EnterAdventure();
		WinChallenge();
		Assert.Contains("Challenge passed! You win.", Narration);
		Assert.Contains("♪ win\n", Game.output.ToString());
		Assert.Contains("== Adventure ==\nworkshop background\nBrew the Potion\n", Game.Screen);
		// The second challenge starts with its own round count rather than what was left of the
		// first.
		Assert.Contains("Rounds Left: 3\n", Game.Screen);
		Assert.Contains("♪ music_town\n", Game.output.ToString());
		WinChallenge();
		Assert.Contains("Quest complete!", Narration);
		Assert.Equal(1, Game.Find<Party>("Hero Party").quests_completed);
		Game.Click("Victory!");
		Assert.Equal("== QuestOutroScreen ==\nHome again, with tales to tell.\nBrann portrait\nLyra portrait\nTobin portrait\n" +
			"[1] Get Going\n", Game.Screen);
		Game.Click("Get Going");
		Assert.Contains("Quests Completed: 1\n", Game.Screen);
	}

	static void WinChallenge()
	{
		foreach (ChallengeStep step in Challenge.steps) {
			step.difficulty = 2;
			Game.Click("Strike");
			// The step is chosen from the strike menu by its description, right after its
			// difficulty is set low enough to pass.
			Game.Click(step.desc);
		}
	}

	[Fact]
	public void ResetLoadsMain()
	{
		Game.EnterAdventure();
		Game.Click("Reset");
		Assert.Equal("Main", Application.loadedLevelName);
	}

	[Fact]
	public void StartedStraightAtAdventureItPlaysTheDefaultQuest()
	{
		// Started without Town, no quest was chosen, yet one is active.
		Game.Start("Adventure");
		Assert.Equal("Alchemy 101", Game.Find<QuestBook>("Quest Book").active_quest.name);
		Assert.Contains("Gather Herbs\n", Game.Screen);
	}
}
