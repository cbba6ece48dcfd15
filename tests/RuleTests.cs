/*
 * Tests GetLootToDrop and the intensity and speed values by calling the controller directly
 * between steps of a started game. Drops rolls once per empty step and keeps the types in order,
 * so each check covers many rolls. Before each batch of rolls, the test sets lives, the powerup
 * list, the paddle's powerups or the ball count, to show which types the rules leave out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: what GetLootToDrop may drop, and intensity with speed.</summary>
public class RuleTests
{
    /// <summary>Rolls as blocks break, one roll a physics step, and gives the types dropped in order.</summary>
    static List<PowerupType> Drops(Game game, int rolls = 300)
    {
        var drops = new List<PowerupType>();
        for (int i = 0; i < rolls; i++)
        {
            game.Step("");
            // A null spec means nothing drops on this roll, so only the types of non-null specs
            // are recorded.
            var spec = Game.controller.GetLootToDrop();
            if (spec != null) drops.Add(spec.type);
        }
        return drops;
    }

    [Fact]
    public void LootLeavesOutTheLastTypeLivesAtMaxAShootingOrStickyPaddleAndWhatSeveralBallsRuleOut()
    {
        var game = new Game();
        game.Start();
        // Before any hit is registered there is no loot; the three RegisterBlockHit calls come
        // before the rolls.
        Assert.Null(Game.controller.GetLootToDrop());
        for (int i = 0; i < 3; i++) Game.controller.RegisterBlockHit();

        // At maxLives, 300 rolls must give 100 to 200 drops, with no life, no none and no type
        // twice in a row, and exactly five distinct types.
        Game.controller.livesLeft = Game.controller.difficulty.maxLives;
        var drops = Drops(game);
        Assert.InRange(drops.Count, 100, 200);
        Assert.DoesNotContain(PowerupType.life, drops);
        Assert.DoesNotContain(PowerupType.none, drops);
        Assert.All(drops.Zip(drops.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
        Assert.Equal(5, drops.Distinct().Count());
        var specs = Game.controller.powerupSpecs;
        // With life as the only spec and lives at max, 50 rolls drop nothing; the full list is put
        // back afterwards.
        Game.controller.powerupSpecs = new List<PowerupSpec> { Game.Spec(PowerupType.life) };
        Assert.Empty(Drops(game, 50));
        Game.controller.powerupSpecs = specs;

        // At 1 life, life can drop again. A caught sticky keeps sticky out of the drops, and a
        // caught shoot keeps shoot out.
        Game.controller.livesLeft = 1;
        Game.Drop(PowerupType.sticky);
        game.Step("");
        var sticky = Drops(game, 100);
        Assert.DoesNotContain(PowerupType.sticky, sticky);
        Assert.Contains(PowerupType.life, sticky);
        Game.Drop(PowerupType.shoot);
        game.Step("");
        Assert.DoesNotContain(PowerupType.shoot, Drops(game, 100));

        // Movement is off and every ball is stopped so the split balls stay where they are during
        // the rolls. Three balls keep superBall out; four keep out multiBall, and shoot is still
        // absent.
        Game.controller.movementEnabled = false;
        Game.balls[0].Split(2);
        game.Step("");
        Game.balls.ForEach(ball => ball.shouldMove = false);
        Assert.DoesNotContain(PowerupType.superBall, Drops(game, 100));
        Game.balls[0].Split(1);
        game.Step("");
        Game.balls.ForEach(ball => ball.shouldMove = false);
        Assert.Equal(4, Game.balls.Count);
        var manyBalls = Drops(game, 100);
        Assert.DoesNotContain(PowerupType.multiBall, manyBalls);
        Assert.DoesNotContain(PowerupType.shoot, manyBalls);
    }

    [Fact]
    public void IntensityGrowsPastTheMinimumOfHitsUpToAHundredAndSpeedFollowsIt()
    {
        var game = new Game();
        game.Step("RightArrow");
        game.Start();
        var level = Game.controller.difficulty;
        // Hits up to minBlocksForIntensity leave intensity at 0. Fifteen more give 100 * 15 /
        // maxBlocksForIntensity; for example, a maximum of 50 gives 30.
        for (int i = 0; i < level.minBlocksForIntensity; i++) Game.controller.RegisterBlockHit();
        Assert.Equal(0f, Game.controller.intensity);
        for (int i = 0; i < 15; i++) Game.controller.RegisterBlockHit();
        float intensity = 100f * 15 / level.maxBlocksForIntensity;
        Assert.Equal(intensity, Game.controller.intensity, 3);
        game.Step("");
        // One step later, continuousIntensity lies between 0.1 and the target on a 0 to 1 scale,
        // intensity / 100.
        Assert.InRange(Game.controller.continuousIntensity, 0.1f, intensity / 100);
        game.Step("30");
        // After 30 more, speedModifier is 1 + intensity * (maxSpeedModifier - 1) / 100; for
        // example, intensity 30 with a maximum of 2 gives 1.3.
        Assert.Equal(1f + intensity * (level.maxSpeedModifier - 1f) / 100, Game.controller.speedModifier, 3);

        // A hundred more hits cap intensity at exactly 100, and speedModifier then reaches
        // maxSpeedModifier.
        for (int i = 0; i < 100; i++) Game.controller.RegisterBlockHit();
        Assert.Equal(100f, Game.controller.intensity);
        game.Step("30");
        Assert.Equal(level.maxSpeedModifier, Game.controller.speedModifier, 3);
    }
}
