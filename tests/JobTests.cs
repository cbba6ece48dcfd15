/*
 * Drives the whole game through Game.Step as a player would. Each test reads the UI line that a
 * step returns, and reads private state through Game's reflection helpers. Some tests first set
 * controller fields, such as testPowerupSpec or a difficulty's scoreThreshold, so that a result is
 * certain. Sounding tells whether an effect plays by reading a synthesizer's non-public envelope
 * stage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>DESIGN.md's jobs, each through the scene as the example loads it and fed as it feeds it.</summary>
public class JobTests
{
    [Fact]
    public void ArrowsChooseTheDifficultyWithinTheList()
    {
        var game = new Game();
        // The start screen opens on Difficulty 2, and a further right press at Difficulty 3 keeps
        // it there. Three left presses stop at index 0, which the UI shows as Difficulty 1.
        Assert.Contains("Difficulty 2", game.Step(""));
        Assert.Contains("Difficulty 3", game.Step("RightArrow"));
        game.Step("");
        Assert.Contains("Difficulty 3", game.Step("RightArrow"));
        foreach (var line in new[] { "", "LeftArrow", "", "LeftArrow", "", "LeftArrow" }) game.Step(line);
        Assert.Equal(0, Game.controller.chosenDifficulty);
        Assert.Contains("Difficulty 1", Host.UiLine());
    }

    [Fact]
    public void SpaceStartsAGameWithRowsOfBlocksAndThePaddleAfterTheSpawnDelay()
    {
        var game = new Game();
        game.Step("");
        // The 55 blocks exist one step after Space, but the paddle only appears after the "1" step
        // covers the spawn delay. It comes with one ball and the spawn sound.
        Assert.Equal("Playing | Lives 3 | Score 0", game.Step("Space"));
        game.Step("");
        Assert.Equal(55, Game.blocks.Count);
        Assert.Null(Game.paddle);
        game.Step("1");
        Assert.NotNull(Game.paddle);
        Assert.True(Game.Sounding("SpawnSynth"));
        Assert.Single(Game.balls);
        Assert.Equal(GameState.gameplay, Game.controller.gameState);
    }

    [Fact]
    public void ThePaddleMovesByTheArrowsAQuarterAsFastUpAndByTheMouse()
    {
        var game = new Game();
        game.Start();
        Vector3 start = Game.paddle.transform.position;
        game.Step("RightArrow 0.2");
        // Takes 12 as the paddle speed: a 0.2 right press moves x by 12 * 0.2 = 2.4, and an up
        // press moves a quarter of that, 0.6.
        Assert.Equal(start.x + 12f * 0.2f, Game.paddle.transform.position.x, 2);
        game.Step("UpArrow 0.2");
        Assert.Equal(start.y + 12f * 0.2f / 4, Game.paddle.transform.position.y, 2);
        // A long up press stops between -2 and -1.9, and the held ball sits 0.6 above the paddle.
        game.Step("UpArrow 3");
        Assert.InRange(Game.paddle.transform.position.y, -2f, -1.9f);
        Assert.Equal(Game.paddle.transform.position.y + 0.6f, Game.balls[0].transform.position.y, 2);

        game.Step("mouse 600 100");
        Assert.Equal(3.83f, Game.paddle.transform.position.x, 1);
        Assert.Equal(-3.83f, Game.paddle.transform.position.y, 1);
        // Even a mouse y of 599 leaves the paddle at the same -2 limit.
        game.Step("mouse 400 599");
        Assert.Equal(-2f, Game.paddle.transform.position.y, 2);
    }

    [Fact]
    public void Fire1LaunchesTheBallAndThePaddleSendsItBackAtAnAngleSetByWhereItHit()
    {
        var game = new Game();
        game.Start();
        // Movement is off until Mouse0, which turns on both the controller's movement and the
        // ball's shouldMove.
        Assert.False(Game.controller.movementEnabled);
        game.Step("Mouse0");
        Assert.True(Game.controller.movementEnabled && Game.balls[0].shouldMove);
        // A short left press shifts the paddle so the ball hits off centre. The two loops wait up
        // to 150 steps each, first for the ball to come down, then for it to be sent up again.
        game.Step("LeftArrow 0.04");
        float offset = Game.balls[0].transform.position.x - Game.paddle.transform.position.x;
        var ball = Game.balls[0];
        for (int frame = 0; frame < 150 && Game.Get<Vector2>(ball, "direction").y > 0f; frame++) game.Step("");
        for (int frame = 0; frame < 150 && Game.Get<Vector2>(ball, "direction").y < 0f; frame++) game.Step("");
        // Expects the return direction to be (sin a, cos a), where a = offset * MAX_BOUNCE_ANGLE.
        // For example, an offset of 0 gives straight up, (0, 1).
        float angle = offset * PaddleController.MAX_BOUNCE_ANGLE;
        Vector2 direction = Game.Get<Vector2>(ball, "direction");
        Assert.Equal(Mathf.Sin(angle), direction.x, 2);
        Assert.Equal(Mathf.Cos(angle), direction.y, 2);
        Assert.True(Game.Sounding("PaddleBounceSynth"));
    }

    [Fact]
    public void BrokenBlocksScoreTheCountOfHitsAndRaiseIntensityAndLevel()
    {
        var game = new Game();
        game.Step("LeftArrow");
        // The left press picks index 0, and its threshold is lowered to 5, so a score of 6 must
        // raise the difficulty to index 1. The none spec keeps powerup points out of the score.
        Game.controller.difficulties[0].scoreThreshold = 5;
        Game.controller.testPowerupSpec = Game.Spec(PowerupType.none);
        game.Start();
        game.Step("Mouse0");
        string line = game.Step("1");
        // The first break scores 1. StepUntil then waits for +3, and a score of 6 = 1 + 2 + 3
        // shows that each break scores the running count of hits.
        Assert.Contains("+1 | Lives 3 | Score 1", line);
        Assert.True(Game.Sounding("BlockDestroySynth"));
        Assert.Equal(54, Game.blocks.Count);
        line = game.StepUntil("0.1", "+3 ", 60);
        Assert.Contains("Score 6", line);
        game.Step("");
        Assert.Equal(1, Game.controller.difficulty.index);
        // Waits up to 300 steps for intensity to leave zero; after one more step of "1",
        // speedModifier must be above 1.
        for (int step = 0; step < 300 && Game.controller.intensity == 0; step++) game.Step("0.1");
        game.Step("1");
        Assert.True(Game.controller.speedModifier > 1f);
    }

    /// <summary>
    /// Lays a powerup of the given kind on the paddle and steps until the UI names it, giving up
    /// after 20 steps.
    /// </summary>
    static string Catch(Game game, PowerupType type)
    {
        Game.Drop(type);
        return game.StepUntil("", type.ToString(), 20);
    }

    [Fact]
    public void CaughtPowerupsActAndScoreAHundredMoreThanTheLast()
    {
        var game = new Game();
        game.Step("RightArrow");
        Game.controller.testPowerupSpec = Game.Spec(PowerupType.none);
        game.Start();
        game.Step("Mouse0");
        int lives = Game.controller.livesLeft;
        // Each catch scores 100 more than the one before, from +100 for life up to +600 for
        // multiBall.
        Assert.Contains("life | +100 | Lives " + (lives + 1), Catch(game, PowerupType.life));

        Assert.Contains("shoot | +200", Catch(game, PowerupType.shoot));
        game.Step("0.3");
        Assert.True(Game.paddle.isShooting && Game.Sounding("LaserSynth"));
        Assert.NotEmpty(Game.shots);

        Assert.Contains("sticky | +300", Catch(game, PowerupType.sticky));
        // Sticky ends shooting, cancel ends sticky, and after multiBall none of the three balls is
        // super.
        Assert.True(Game.paddle.isSticky && !Game.paddle.isShooting);

        Assert.Contains("cancel | +400", Catch(game, PowerupType.cancel));
        Assert.False(Game.paddle.isSticky);
        Assert.True(Game.Sounding("PowerdownSynth"));

        Assert.Contains("superBall | +500", Catch(game, PowerupType.superBall));
        Assert.True(Game.balls[0].super);

        Assert.Contains("multiBall | +600", Catch(game, PowerupType.multiBall));
        Assert.Equal(3, Game.balls.Count);
        Assert.DoesNotContain(Game.balls, b => b.super);
    }

    [Fact]
    public void BrokenBlocksDropPowerupsThatFallToThePaddle()
    {
        var game = new Game();
        // With testPowerupSpec set to life, waits up to 400 steps of 0.1 for a dropped life to be
        // caught, which takes lives from 3 to 4.
        Game.controller.testPowerupSpec = Game.Spec(PowerupType.life);
        game.Start();
        game.Step("Mouse0");
        Assert.Contains("life | +100 | Lives 4", game.StepUntil("0.1", "life", 400));
    }

    [Fact]
    public void LosingTheLastBallOrThePaddleCostsALifeAndPushesTheMatrixBack()
    {
        var game = new Game();
        Game.controller.testPowerupSpec = Game.Spec(PowerupType.none);
        game.Start();
        game.Step("Mouse0");
        // Holding right moves the paddle away from the ball. The lost life removes the paddle
        // until the "1" step brings it back.
        game.StepUntil("RightArrow", "Lives 2", 200);
        Assert.Null(Game.paddle);
        Assert.True(Game.Sounding("ReloadSynth"));
        game.Step("1");
        Assert.NotNull(Game.paddle);

        var instantiator = Object.FindObjectOfType<BlockInstantiator>();
        // Every block, the block prefab and the instantiator get the same downward velocity, so
        // existing and later rows fall together.
        foreach (var mover in Game.blocks.Select(b => b.GetComponent<Mover>())
            .Append(instantiator.blockPrefab.GetComponent<Mover>()).Append(instantiator.GetComponent<Mover>()))
        {
            mover.velocity = new Vector3(0, -2, 0);
        }
        game.Step("Mouse0");
        float lowest = 0f;
        // lowest keeps the lowest block height from the step before the life is lost. Afterwards
        // the lowest block must be more than 0.5 higher and movement must be off.
        for (int frame = 0; frame < 600 && Game.controller.livesLeft == 2; frame++)
        {
            lowest = Game.blocks.Min(b => b.transform.position.y);
            game.Step("");
        }
        Assert.Equal(1, Game.controller.livesLeft);
        Assert.True(Game.blocks.Min(b => b.transform.position.y) > lowest + 0.5f);
        Assert.False(Game.controller.movementEnabled);
    }

    [Fact]
    public void AfterTheLastLifeTheHighScoreShowsSpacePlaysAgainEscapeLeaves()
    {
        var game = new Game();
        game.Start();
        foreach (int round in new[] { 1, 2 })
        {
            // A life count of 0 makes the next lost ball end the game. The first round reports a
            // new high score of 1; the second only shows the high score.
            Game.controller.livesLeft = 0;
            game.Step("Mouse0");
            string line = game.Step("RightArrow 2.5");
            Assert.Contains("Lives 0", line);
            Assert.Contains(round == 1 ? "Game over: Space to play again, Escape to leave | New high score 1" : "High score 1", game.Step("1"));
            Assert.True(Game.Sounding("GameoverSynth"));
            if (round == 1)
            {
                Assert.Contains("Playing | Lives 3 | Score 0", game.Step("Space"));
                // This is the same wait that Game.Start uses for the paddle in a new game.
                game.Step("1.1");
            }
        }
        Assert.Contains("Breakout: Space to play", game.Step("Escape"));
        Assert.Equal(GameState.start, Game.controller.gameState);
    }

    [Fact]
    public void EscapePausesAndResumesAndReturnToStartLeavesAPausedGame()
    {
        var game = new Game();
        game.Start();
        game.Step("Mouse0");
        Assert.Contains("Paused", game.Step("Escape"));
        Vector3 ball = Game.balls[0].transform.position;
        // While paused, timeScale is 0, so a step of "1" leaves the ball where it was; after
        // resuming, one step moves it.
        game.Step("1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(ball, Game.balls[0].transform.position);
        Assert.Contains("Playing", game.Step("Escape"));
        game.Step("");
        Assert.NotEqual(ball, Game.balls[0].transform.position);

        game.Step("Escape");
        // ReturnToStart from a pause must restore timeScale 1 and clear the paddle and balls.
        // Called right after Space, it must also stop the paddle spawning in the later 1.5 step.
        Game.controller.ReturnToStart();
        Assert.Contains("Breakout: Space to play", game.Step(""));
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Game.paddle);
        Assert.Empty(Game.balls);

        game.Step("Space");
        game.Step("Escape");
        Game.controller.ReturnToStart();
        game.Step("1.5");
        Assert.Null(Game.paddle);
        Assert.Equal(GameState.start, Game.controller.gameState);
    }

    [Fact]
    public void TheSynthTesterPlaysSynthsByNumberKeysAndTheShiftedOnes()
    {
        // With the synth tester loaded, Alpha3 plays index 3 and not 13, and LeftShift with Alpha7
        // plays 17 and not 7. Some non-zero sample must reach Engine.audio.
        var game = new Game(synths: true);
        var synths = Game.Get<Synthesizer[]>(Object.FindObjectOfType<SynthTester>(), "synths");
        game.Step("Alpha3");
        Assert.True(Game.Sounding(synths[3]));
        Assert.False(Game.Sounding(synths[13]));
        game.Step("");
        game.Step("LeftShift Alpha7");
        Assert.True(Game.Sounding(synths[17]));
        Assert.False(Game.Sounding(synths[7]));
        Assert.Contains(Engine.audio, sample => sample != 0f);
    }
}
