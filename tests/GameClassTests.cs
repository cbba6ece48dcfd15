/*
 * Checks ball and block-spawner rules directly instead of through play. Each test builds a Game,
 * which drives the scene through Host.Step, then makes or changes objects itself and reads private
 * fields through Game.Get. The tests share the static GameController.instance, and the assembly
 * attribute in Game.cs turns off parallel test runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that BallController and BlockInstantiator add.</summary>
public class GameClassTests
{
    /// <summary>
    /// Takes the ball prefab from the paddle prefab and sets shouldMove itself, so the ball moves
    /// on the next step without a paddle or a launch.
    /// </summary>
    static BallController Ball(float x, float y, Vector2 direction)
    {
        var prefab = GameController.instance.paddlePrefab.GetComponent<PaddleController>().ballPrefab;
        var ball = Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity).GetComponent<BallController>();
        ball.SetDirection(direction);
        ball.shouldMove = true;
        return ball;
    }

    [Fact]
    public void ABallBouncesOffAWallAndGoesThroughBlocksWhileSuper()
    {
        var game = new Game();
        game.Step("");
        game.Step("Space");
        var ball = Ball(5f, 0f, new Vector2(1, 0));
        game.Step("0.3");
        // Passing means the ball that started at x 5 heading right had turned back before x 5.5
        // within the 0.3 step.
        Assert.True(ball.transform.position.x < 5.5f && Game.Get<Vector2>(ball, "direction").x < 0);

        Object.Destroy(ball.gameObject);
        var super = Ball(0f, 2f, Vector2.up);
        super.SetSuper(true, 10f);
        float highest = 0f;
        // Records the greatest height over forty plain steps. The super ball must climb above 5.5
        // while the block list still holds 50, so it went through blocks without breaking them.
        for (int frame = 0; frame < 40; frame++)
        {
            game.Step("");
            highest = System.Math.Max(highest, super.transform.position.y);
        }
        Assert.True(highest > 5.5f);
        Assert.Equal(50, Game.blocks.Count);
        super.SetSuper(false);
        // With super off, a plain ball heading up from y 2 must be turned down below 3.3, the
        // contrast to the super ball.
        var plain = Ball(1f, 2f, Vector2.up);
        game.Step("0.3");
        Assert.True(plain.transform.position.y < 3.3f && Game.Get<Vector2>(plain, "direction").y < 0);
    }

    [Fact]
    public void SplitAddsCountMovingBallsAtOtherAngles()
    {
        var game = new Game();
        game.Start();
        game.Step("Mouse0");
        Game.balls[0].Split(2);
        game.Step("");
        Assert.Equal(3, Game.balls.Count);
        var before = Game.balls.Select(b => b.transform.position).ToList();
        game.Step("");
        // Zip pairs each ball with its earlier position by index, so this check relies on the list
        // order staying the same across the step.
        Assert.All(Game.balls.Zip(before), pair => Assert.NotEqual(pair.Second, pair.First.transform.position));
        Assert.Equal(3, Game.balls.Select(b => System.Math.Round(Game.Get<Vector2>(b, "direction").x, 3)).Distinct().Count());
    }

    [Fact]
    public void NewRowsComeAsTheMatrixFallsAndStayAlignedWhenPushedBack()
    {
        var game = new Game();
        game.Step("");
        var instantiator = Object.FindObjectOfType<BlockInstantiator>();
        // Resets the spawn position and sets difficulty index 1 before movement starts, so the row
        // counts below follow only from the time stepped.
        instantiator.ResetSpawnPosition();
        Game.controller.difficulty = Game.controller.difficulties[1];
        game.Step("");
        Game.controller.movementEnabled = true;
        game.Step("3");
        // Each new row adds eleven blocks: 66 here, then 77 after the push back and four more.
        Assert.Equal(66, Game.blocks.Count);
        Vector3 offset = Vector3.up * 0.3f;
        // Moves the blocks and the spawn position up by the same 0.3. Every block must then sit a
        // whole number of 0.5 rows below the top, within two decimals. For example, a top of 5.0
        // and a block at 3.5 give exactly 3 rows.
        Game.blocks.ForEach(b => b.MovePosition(offset));
        instantiator.MoveSpawnPosition(offset);
        game.Step("4");
        Assert.Equal(77, Game.blocks.Count);
        float top = Game.blocks.Max(b => b.transform.position.y);
        Assert.InRange(top, 4.75f, 5.25f);
        Assert.All(Game.blocks, b =>
        {
            float rows = (top - b.transform.position.y) / 0.5f;
            Assert.Equal(System.Math.Round(rows), rows, 2);
        });
    }
}
