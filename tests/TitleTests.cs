// Scene Main: the title screen, its About panel and the spinning cube.
using UnityEngine;
using Xunit;

public class TitleTests
{
	/// <summary>
	/// Only a fragment of the About text, used to tell whether the panel is on screen.
	/// </summary>
	const string ABOUT = "Three heroes take quests";

	[Fact]
	public void AboutOpensThePanelAndAClickAnywhereClosesIt()
	{
		Game.Start("Main");
		Assert.Equal("== Main ==\n[1] Start\n[2] About\n[3] Demo\n", Game.Screen);
		Game.Click("About");
		Assert.Contains(ABOUT, Game.Screen);
		// An empty label clicks empty space rather than a button, which closes the panel.
		Game.Click("");
		Assert.DoesNotContain(ABOUT, Game.Screen);
	}

	[Fact]
	public void StartLoadsTownAndDemoLoadsMapCycle()
	{
		Game.Start("Main");
		Game.Click("Start");
		Assert.Equal("Town", Application.loadedLevelName);
		Game.Start("Main");
		Game.Click("Demo");
		Assert.Equal("Map Cycle", Application.loadedLevelName);
	}

	[Fact]
	public void TheCubeTurnsEveryFrame()
	{
		Game.Start("Main");
		Transform cube = GameObject.Find("Title Cube").transform;
		Quaternion before = cube.rotation;
		// A single engine frame is enough for the cube's rotation to change.
		Engine.Frame(false);
		Assert.NotEqual(before, cube.rotation);
	}
}
