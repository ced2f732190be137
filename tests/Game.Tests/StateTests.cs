/*
 * Checks LevelBase's state rules directly, without a scene: clamping and wrapping, stamped
 * animations, one-shot timers and quests. LevelTime.time is set by hand, so every time step and
 * the state it should give is exact.
 */
using Xunit;

/// <summary>
/// The state rules every element and puzzle rests on.
/// </summary>
public class StateTests
{
	[Fact]
	public void boundedStatesClampAndRepeatingStatesWrap()
	{
		Element door = new Element();
		Assert.Equal(RepeatMode.Bounded, door.repeatMode);
		// 0.6 + 0.6 = 1.2 clamps to 1, and because only the first call passes true, commited stays
		// at 0.6.
		LevelBase.stateOffset(door, 0.6f, true);
		LevelBase.stateOffset(door, 0.6f);
		Assert.Equal(1f, door.current);
		Assert.Equal(0.6f, door.commited);

		Element wheel = new Element { repeatMode = RepeatMode.Repeat };
		// 1.25 wraps to 0.25 on a repeating state.
		LevelBase.stateSet(wheel, 1.25f);
		Assert.Equal(0.25f, wheel.current, 5);
		Assert.Equal(0.5f, LevelBase.stateOffset(wheel, -0.25f), 5);
		Assert.Equal(0.75f, wheel.current, 5);
	}

	[Fact]
	public void aStampAnimatesTheStateUntilItArrives()
	{
		Element lever = new Element();
		LevelTime.time = 10f;
		Assert.True(LevelBase.stampNow(lever, 2f));
		// Stamping the same target a second time returns false.
		Assert.False(LevelBase.stampNow(lever, 2f));

		LevelTime.time = 10.25f;
		// 0.25 s after the stamp the lever is at 0.5, which fits a rate of 2 a second; at 1 s the
		// same rate would give 2, so the lever stops at 1 and is no longer animating.
		LevelBase.stateAnimate01(lever);
		Assert.Equal(0.5f, lever.current, 5);
		Assert.True(LevelBase.isAnimating(lever));

		LevelTime.time = 11f;
		LevelBase.stateAnimate01(lever);
		Assert.Equal(1f, lever.current);
		Assert.False(LevelBase.isAnimating(lever));
	}

	[Fact]
	public void aTimerFiresOnceAfterItsWait()
	{
		// A timer of -1 has not been stamped, so it never fires.
		float timer = -1f;
		LevelTime.time = 5f;
		Assert.False(LevelBase.waitForTimer(ref timer, 1f));
		LevelBase.stampTimer(ref timer);
		LevelTime.time = 5.5f;
		Assert.False(LevelBase.waitForTimer(ref timer, 1f));
		LevelTime.time = 6.5f;
		Assert.True(LevelBase.waitForTimer(ref timer, 1f));
		// Once the timer has fired, it returns false again.
		Assert.False(LevelBase.waitForTimer(ref timer, 1f));
	}

	[Fact]
	public void solvingAQuestClosesItAndOpensItsFollowers()
	{
		LevelBase.initQuests(new[] { "A", "B", "C" }, "A");
		LevelBase.solveQuest("A", new[] { "B", "C" });
		Assert.Equal(new[] { "B", "C" }, LevelBase.openQuests);
		LevelBase.solveQuest("B");
		Assert.Equal(new[] { "C" }, LevelBase.openQuests);
		// Calling initQuests again replaces every open quest with the new start.
		LevelBase.initQuests(new[] { "A" }, "A");
		Assert.Equal(new[] { "A" }, LevelBase.openQuests);
	}
}
