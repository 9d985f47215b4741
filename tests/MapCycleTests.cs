// Scene Map Cycle: the single-challenge version (Adventure.cs).
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MapCycleTests
{
	static Adventure Adventure { get { return Game.Find<Adventure>("Adventure"); } }
	static string Narration { get { return Adventure.t_narration.text; } }

	static void StartDemo()
	{
		Game.Start("Main");
		Game.Click("Demo");
	}

	[Fact]
	public void ItPicksEitherChallengeAndShowsItAndTheParty()
	{
		HashSet<string> seen = new HashSet<string>();
		// The challenge can differ between starts, so the demo is restarted, up to 40 times, until
		// both challenge names have been seen; the check after the loop fails if only one ever
		// came up.
		for (int tries = 0; tries < 40 && seen.Count < 2; tries++) {
			StartDemo();
			string screen = Game.Screen;
			seen.Add(Adventure.challenge.name);
			// The expected block depends on which challenge was loaded. Only Brew the Potion shows
			// a turn count before its steps.
			Assert.Contains(Adventure.challenge.name == "Gather Herbs"
				? "Gather Herbs\nThe recipe needs fresh herbs from the old garden.\nChallenge steps:\n" +
					"-Find the silverleaf (Lore 6)\n-Chase off the garden goose (Might 5)\n"
				: "Brew the Potion\nMix the herbs before the cauldron boils over.\nYou have 3 turns. Challenge steps:\n" +
					"-Keep the fire steady (Lore 7)\n-Stir without splashing (Stealth 6)\n", screen);
			Assert.EndsWith("Brann\nSkills: Might 4, Lore 1\nHealth: 10, Stress: 0\nLyra\nSkills: Stealth 3, Lore 3\n" +
				"Health: 10, Stress: 0\nTobin\nSkills: Charm 4, Might 2\nHealth: 10, Stress: 0\n" +
				"Brann's turn.\n[1] Strike\n[2] Help\n[3] Rest\n", screen);
		}
		Assert.Equal(2, seen.Count);
	}

	[Fact]
	public void StrikeHelpRestAndCancel()
	{
		StartDemo();
		List<ChallengeStep> steps = Adventure.challenge.steps;
		// Brann's skill and both difficulties are fixed so that his strike on the first step ends
		// in Success and Tobin's strike on the second ends in Failure, as asserted below.
		Adventure.party[0].skills[steps[0].skill] = 11;
		steps[0].difficulty = 13;
		steps[1].difficulty = 20;
		// Tobin starts at stress 3. The final check expects 5 for him and 1 for Lyra, after she
		// helped him and his strike failed; Brann stays at 0.
		Adventure.party[2].stress = 3;
		Game.Click("Strike");
		Assert.EndsWith("[1] " + steps[0].desc + " (" + steps[0].skill + " 13)\n[2] " + steps[1].desc + " (" +
			steps[1].skill + " 20)\n[3] (Cancel)\n", Game.Screen);
		Game.Click("(Cancel)");
		Assert.EndsWith("[1] Strike\n[2] Help\n[3] Rest\n", Game.Screen);
		Game.Click("Strike");
		Game.Click(steps[0].desc);
		Assert.Contains("Success!\nLyra's turn.", Narration);
		Assert.Contains(" 13)(Passed)\n", Game.Screen);

		Game.Click("Help");
		Assert.EndsWith("[1] Tobin\n[2] (Cancel)\n", Game.Screen);
		Game.Click("Tobin");
		Assert.StartsWith("Lyra will help Tobin.", Narration);
		Game.Click("Strike");
		// Time is not run on here, so narration and stress are read as they stand right after the
		// last hero acts.
		Game.Click(steps[1].desc, false);
		Assert.Contains("Failure!", Narration);
		Assert.Equal(new[] { 0, 1, 5 }, Adventure.party.ConvertAll(h => h.stress));
	}

	[Fact]
	public void RestLowersStressByTwoNotBelowZero()
	{
		StartDemo();
		Adventure.party[0].stress = 3;
		Adventure.party[1].stress = 1;
		Game.Click("Rest");
		// Brann and Lyra each rest once: Brann goes from 3 to 1, and Lyra from 1 to 0, not -1.
		// Tobin never acts and stays at 0.
		Game.Click("Rest", false);
		Assert.Equal(new[] { 1, 0, 0 }, Adventure.party.ConvertAll(h => h.stress));
	}

	[Fact]
	public void OpenStepsStrikeBackAndAtTheLastRoundTheGameResets()
	{
		StartDemo();
		// With the second step bypassed, only the first strikes back. Attack power 1 against
		// health 1 knocks out whoever it hits. Two rounds leave exactly one more after this one.
		Adventure.challenge.rounds = 2;
		Adventure.challenge.steps[1].bypassed = true;
		foreach (ChallengeStep step in Adventure.challenge.steps) {
			step.attack_power = 1;
		}
		foreach (Hero h in Adventure.party) {
			h.health = 1;
		}
		Game.Click("Rest", false);
		Game.Click("Rest", false);
		Game.Click("Rest", false);
		Assert.EndsWith("\nEveryone has acted. End of turn.", Narration);
		Game.Seconds(2.05f);
		// The \1 backreference requires the hero named as attacked to be the same one named as
		// knocked out.
		Assert.Matches("^" + Adventure.challenge.steps[0].desc + " attacks (Brann|Lyra|Tobin) for 1 damage! \\1 is knocked out!\n$", Narration);
		Assert.Contains("KNOCKED OUT\n", Game.Screen);
		Assert.Contains("(Bypassed)\n", Game.Screen);
		Game.Seconds(3);
		Assert.Contains("You have 1 turns.", Game.Screen);
		// Two rests are clicked this round, against three in the first.
		Game.Click("Rest", false);
		Game.Click("Rest", false);
		Game.Seconds(5);
		// Once the last round ends, the reset waits 5 more seconds before Main is loaded again.
		Assert.Equal("You fail! Resetting in 5 seconds.", Narration);
		Game.Seconds(5);
		Assert.Equal("Main", Application.loadedLevelName);
	}

	[Fact]
	public void AKnockedOutPartyLosesAtTheNextRound()
	{
		StartDemo();
		// With every hero knocked out, a single rest and a little over 5 seconds are enough for
		// the failure message.
		Adventure.party.ForEach(h => h.ko = true);
		Game.Click("Rest", false);
		Game.Seconds(5.1f);
		Assert.Equal("You fail! Resetting in 5 seconds.", Narration);
		Game.Seconds(5);
		Assert.Equal("Main", Application.loadedLevelName);
	}

	[Fact]
	public void PassingEveryStepWins()
	{
		StartDemo();
		// Each step's difficulty is lowered just before a hero strikes it, so each strike succeeds
		// and the final one wins.
		foreach (ChallengeStep step in Adventure.challenge.steps) {
			step.difficulty = 2;
			Game.Click("Strike");
			Game.Click(step.desc);
		}
		Assert.EndsWith("Success!\nChallenge passed! You win.", Narration);
	}
}
