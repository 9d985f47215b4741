// Scenes Town and QuestSplashScreen, the Quest Book and the scene fade.
using UnityEngine;
using Xunit;

public class TownTests
{
	[Fact]
	public void TownListsTheQuestsAndPlaysItsMusic()
	{
		Game.Start("Main");
		Game.Click("Start");
		string screen = Game.Screen;
		Assert.Contains("Quests Completed: 0\n", screen);
		Assert.Contains("Alchemy 101\nThe alchemist needs a potion brewed for the town fair.\nDifficulty: 1\n[1] Start\n", screen);
		Assert.Contains("Ferrite Patrol\n", screen);
		Assert.Contains("Investigate Breaker Cave\n", screen);
		// Each quest has its own "[n] Start" button, so counting that text counts the listed
		// quests. Game.output holds every line since Game.Start, so a count of one means the town
		// music was started only once.
		Assert.Equal(3, Game.Count(screen, "] Start\n"));
		Assert.Equal(1, Game.Count(Game.output.ToString(), "♪ music_town\n"));
	}

	[Fact]
	public void StartOnAQuestMakesItActiveAndTheSplashShowsIt()
	{
		Game.Start("Main");
		Game.Click("Start");
		Game.Click("Ferrite Patrol");
		Assert.Equal("Ferrite Patrol", Game.Find<QuestBook>("Quest Book").active_quest.name);
		Assert.Equal("== QuestSplashScreen ==\nFerrite Patrol\nBrann portrait\nLyra portrait\nTobin portrait\n" +
			"[1] Get Going\n[2] Cancel\n", Game.Screen);
	}

	[Fact]
	public void CancelRebuildsTownOnceAndGetGoingLoadsAdventure()
	{
		Game.Start("Main");
		Game.Click("Start");
		Game.Click("Alchemy 101");
		Game.Click("Cancel");
		Assert.Equal("Town", Application.loadedLevelName);
		// Game.output still holds the first visit, so one music line and three Start buttons show
		// the town was rebuilt without playing its music again or duplicating the list.
		Assert.Equal(3, Game.Count(Game.Screen, "] Start\n"));
		Assert.Equal(1, Game.Count(Game.output.ToString(), "♪ music_town\n"));
		Game.Click("Investigate Breaker Cave");
		Game.Click("Get Going");
		Assert.Equal("Adventure", Application.loadedLevelName);
		Assert.Equal("Investigate Breaker Cave", Game.Find<QuestBook>("Quest Book").active_quest.name);
	}

	[Fact]
	public void QuestBookKeysIgnoreCaseAndAnUnknownQuestKeepsTheActiveOne()
	{
		Game.Start("Town");
		QuestBook book = Game.Find<QuestBook>("Quest Book");
		// Quest names are matched regardless of letter case.
		Assert.Equal("Ferrite Patrol", book.FetchQuest("FERRITE patrol").name);
		book.StartQuest("investigate BREAKER cave");
		// An unknown name writes its error to standard error, captured in Game.log, and leaves the
		// earlier active quest in place.
		book.StartQuest("No Such Quest");
		Assert.Contains("Couldn't find quest", Game.log.ToString());
		Assert.Equal("Investigate Breaker Cave", book.active_quest.name);
	}

	[Fact]
	public void TitleFadesOutToMainAfterThreeSeconds()
	{
		Game.Start("Town");
		// Time is not run on after the click, so the fade is timed from here. Halfway through, at
		// 1.5 s, alpha is near 0.5. At 2.8 s the scene is still Town, and by 3.2 s it is Main.
		Game.Click("Title", false);
		Game.Seconds(1.5f);
		Assert.InRange(Game.Find<UnityEngine.UI.Image>("Scene Fade").color.a, 0.45f, 0.55f);
		Game.Seconds(1.3f);
		Assert.Equal("Town", Application.loadedLevelName);
		Game.Seconds(0.4f);
		Assert.Equal("Main", Application.loadedLevelName);
	}
}
