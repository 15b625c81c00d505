/*
 * Checks the rules that the jobs rest on: tile neighbours, how a match ends, attack reach, which
 * tiles are offered as targets and moves, and the CPU's turn. The tests move units with Put and
 * run a 0.1-second wait before they query the cursor or CPU code. The CPU tests set _canChengeTurn
 * and then call TurnInterval directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, on the board the start builds.
/// </summary>
public class RuleTests : MatchTests
{
    [Fact]
    public void TileGetterNeighboursAreTheAdjacentTilesInTheirDirectionsOnEvenAndOddRows()
    {
        var getter = Play.Director.GetComponent<TileGetter>();
        for (int r = 0; r < 9; r++)
        {
            for (int c = 0; c < 7 - r % 2; c++)
            {
                // Arrangements is called for each tile before the six getters are read as its
                // neighbours, with the row in x and the column in y.
                getter.Arrangements(r, c);
                var neighbours = new[]
                {
                    (getter.UpperTileIndex(), 0, 1), (getter.LowerTileIndex(), 0, -1),
                    (getter.UpperLeftTileIndex(), -1, 1), (getter.LowerLeftTileIndex(), -1, -1),
                    (getter.UpperRightTileIndex(), 1, 1), (getter.LowerRightTileIndex(), 1, -1)
                };
                // Indices off the board are dropped using the board's shape: rows 0 to 8, with 7
                // columns on even rows and 6 on odd ones.
                foreach (var (index, dx, dz) in neighbours.Where(n => n.Item1.x >= 0 && n.Item1.x < 9 && n.Item1.y >= 0 && n.Item1.y < 7 - n.Item1.x % 2))
                {
                    var d = Tile(index.x, index.y).transform.position - Tile(r, c).transform.position;
                    // x is rounded to 3 places so that float noise gives a sign of 0 for a
                    // neighbour straight above or below; upper neighbours lie at greater z and
                    // left ones at smaller x.
                    Assert.Equal((dx, dz), (Math.Sign(Math.Round(d.x, 3)), Math.Sign(d.z)));
                    // Every neighbour's centre lies between 0.86 and 0.88 away on the flat plane.
                    Assert.InRange(MathF.Sqrt(d.x * d.x + d.z * d.z), 0.86f, 0.88f);
                }
            }
        }
    }

    [Theory]
    [InlineData(true, false, 0, 0, "lose")]
    [InlineData(false, false, 0, 3, "win")]
    [InlineData(false, false, 3, 0, "lose")]
    [InlineData(true, true, 0, 0, "lose")]
    [InlineData(false, false, 2, 2, null)]
    public void TheMatchEndsOnAFallenKingOrThreeFallenAndBothKingsFallingIsALoss(bool playerKing, bool cpuKing, int playerFallen, int cpuFallen, string result)
    {
        Do("wait 4");
        if (playerKing)
        {
            Battle(Unit(1, "Hero")).Damage(99);
        }
        if (cpuKing)
        {
            Battle(Unit(2, "Hero")).Damage(99);
        }
        // Bare GameObjects fill the fallen lists, and the cases vary only how many each list
        // holds: three on one side ends the match, and two on each side does not.
        Play.Director._DeathUnit.AddRange(Enumerable.Range(0, playerFallen).Select(i => new GameObject("fallen")));
        Cpu._DeathUnit.AddRange(Enumerable.Range(0, cpuFallen).Select(i => new GameObject("fallen")));
        // IsEnd answers at once, and within 2.1 seconds the screen shows either the result or,
        // when the match goes on, GameScene.
        Assert.Equal(result != null, Play.Director.IsEnd());
        var screen = Do("wait 2.1");
        Assert.Contains(result == null ? "scene GameScene" : $"result: {result},", screen);
    }

    [Theory]
    [InlineData(1, "Dog", 0, 2, false)]
    [InlineData(1, "Lich", 4, 2, true)]
    [InlineData(1, "Lich", 4, 3, false)]
    [InlineData(2, "Wizard", 6, 3, true)]
    public void TheTargetIsAnEnemyWithinTheUnitsReach(int player, string name, int enemyRow, int enemyColumn, bool canAttack)
    {
        // 3 - player picks the other side: a Golem faces player 1's unit and a Grunt faces player
        // 2's, placed on the given tile.
        Put(Unit(3 - player, player == 1 ? "Golem" : "Grunt"), enemyRow, enemyColumn);
        Do("wait 0.1");
        Assert.Equal(canAttack, Cursors.CanAttack(Unit(player, name)));
    }

    [Fact]
    public void OwnUnitsOffBoardAndRabbishSlotsAreNoTargetsOrMoves()
    {
        // The player's own Foot beside the Dog at 0 0 is not a target.
        Put(Unit(1, "Foot"), 0, 1);
        Put(Unit(1, "Grunt"), 7, 5);
        Do("wait 0.1");
        Assert.False(Cursors.CanAttack(Unit(1, "Dog")));
        // The Hero at 8 0 is offered only 8 1 and 7 0 because row 9 is off the board, and the
        // Grunt at 7 5 gets no 7 6 because odd row 7 has only columns 0 to 5.
        Assert.Equal(new[] { Tile(8, 1), Tile(7, 0) }, Cursors.MoveTiles(Unit(1, "Hero")));
        Assert.Equal(new[] { Tile(7, 4), Tile(6, 5), Tile(8, 5) }, Cursors.MoveTiles(Unit(1, "Grunt")));
    }

    [Fact]
    public void TheCpuAttacksBeforeItMoves()
    {
        var dog = Unit(1, "Dog");
        var foot = Unit(2, "Foot");
        Put(dog, 4, 5);
        Do("wait 0.1");
        Play.Director._canChengeTurn = true;
        Cpu.TurnInterval();
        // After the CPU's turn the Dog has taken damage, while the Foot is still on tile 0 6.
        Assert.True(Battle(dog).HP() < 10);
        Assert.Equal(Tile(0, 6).transform.position.z, foot.transform.position.z);
    }

    [Fact]
    public void TheCpuNeverStepsAwayFromThePlayersSide()
    {
        var foot = Unit(2, "Foot");
        var lich = Unit(2, "Lich");
        // With 0 2 and 1 2 filled by its own side, the Foot stays on 0 3 rather than stepping
        // back, while the Lich still moves to 2 5; only z is compared.
        Put(foot, 0, 3);
        Put(Unit(2, "Golem"), 0, 2);
        Put(Unit(2, "Wizard"), 1, 2);
        Do("wait 0.1");
        Play.Director._canChengeTurn = true;
        Cpu.TurnInterval();
        Assert.Equal(Tile(0, 3).transform.position.z, foot.transform.position.z);
        Assert.Equal(Tile(2, 5).transform.position.z, lich.transform.position.z);
    }
}
