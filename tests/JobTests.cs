/*
 * Drives the game through Play's text commands: "wait" runs frames, "click" picks a tile by row
 * and column and "press" hits a named button, and each returns the screen as bracketed text that
 * the tests search. MatchTests gives every test the same start by reseeding Random and clearing
 * the quit flag before Play.Start builds the scene. Sounds are caught from the console, where
 * AudioSource.Play writes them. Parallel runs are turned off because the engine's statics, such as
 * Random, Time and the console, are shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays GameScene as the start builds it, through the start's own commands, on a known board.
/// Units are put on tiles before the frames run, as input.
/// </summary>
public abstract class MatchTests
{
    protected MatchTests()
    {
        // Seed 3 gives every test the same random draws.
        Random.InitState(3);
        // Only Quit sets this static flag, so without the reset a Quit in an earlier test would
        // still show here.
        Application.quitRequested = false;
        Play.Start();
    }

    protected static string Do(string command) => Play.Command(command);
    protected static GameObject Tile(int r, int c) => Play.Board.GetTile(r, c);
    protected static GameObject On(int r, int c) => Tile(r, c).GetComponent<HexTileController>().Unit();
    protected static BattleController Battle(GameObject unit) => unit.GetComponent<BattleController>();
    protected static CursorCreater Cursors => Play.Director.GetComponent<CursorCreater>();
    protected static CPUController Cpu => Play.Director.GetComponent<CPUController>();

    /// <summary>
    /// Finds a unit by name and owner, where player 1 is the human side and player 2 the CPU; First
    /// throws if no such unit exists.
    /// </summary>
    protected static GameObject Unit(int player, string name) => Object.FindObjectsOfType<BattleController>()
        .First(b => b.Name() == name && b.GetComponent<UnitController>().GetPlayer() == player).gameObject;

    /// <summary>
    /// Only the transform moves, so the tests run frames after Put before they read which unit a
    /// tile holds.
    /// </summary>
    protected static void Put(GameObject unit, int r, int c) => unit.transform.position = Tile(r, c).transform.position;
}

/// <summary>
/// One test a job of ../shared/JOBS.md.
/// </summary>
public class JobTests : MatchTests
{
    /// <summary>
    /// Each collider tagged Cursor is matched to the tile whose centre lies within 0.1 of it in x
    /// and z, ignoring height, which gives the tiles the cursors stand on.
    /// </summary>
    static GameObject[] CursorTiles() => Object.FindObjectsOfType<Collider>().Where(c => c.tag == "Cursor")
        .Select(c => Object.FindObjectsOfType<HexTileController>().First(t => Flat(t.transform.position, c.transform.position) < 0.1f).gameObject).ToArray();

    static float Flat(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z));

    /// <summary>
    /// Redirects Console.Out while act runs and returns what was written, which is where sounds
    /// appear as "sound: name".
    /// </summary>
    static string Heard(Action act)
    {
        var console = Console.Out;
        var heard = new StringWriter();
        Console.SetOut(heard);
        act();
        Console.SetOut(console);
        return heard.ToString();
    }

    [Fact]
    public void StartDealsNineRowsAndBothLinesThenShowsThePlayerBanner()
    {
        for (int r = 0; r < Play.Board.GetLength0(); r++)
        {
            // Rows 0 to 8 hold 7 tiles when even and 6 when odd, so row 1 has one _rabbish slot
            // among columns 0 to 6, and any row past 8 is all _rabbish.
            Assert.Equal(r > 8 ? 0 : 7 - r % 2, Enumerable.Range(0, 7).Count(c => Tile(r, c) != Play.Board._rabbish));
        }
        // The player banner is up 1.6 seconds in and is gone 2 seconds later.
        Assert.Contains("[player turn]", Do("wait 1.6"));
        Assert.DoesNotContain("[player turn]", Do("wait 2"));
        int[] cpuTypes = { 2, 3, 5, 6, 7 };
        for (int i = 0; i < 5; i++)
        {
            // Player 1 holds column 0 and the CPU holds column 6 on rows 0, 2, 4, 6 and 8; the
            // player's types follow Play.LineUp and the CPU's are fixed.
            Assert.Equal((1, Play.LineUp[i]), (On(i * 2, 0).GetComponent<UnitController>().GetPlayer(), On(i * 2, 0).GetComponent<UnitController>().TypeNumber()));
            Assert.Equal((2, cpuTypes[i]), (On(i * 2, 6).GetComponent<UnitController>().GetPlayer(), On(i * 2, 6).GetComponent<UnitController>().TypeNumber()));
            // Only row 8 holds the two kings.
            Assert.Equal(i == 4, Battle(On(i * 2, 0))._isKing && Battle(On(i * 2, 6))._isKing);
        }
        Assert.Contains("[info]", Do("click 0 0"));
    }

    [Fact]
    public void UnitInfoShowsTheUnitAndOffersMoveOnlyForThePlayersOwn()
    {
        Do("wait 4");
        var screen = "";
        // Clicking the player's king plays the info sound and shows it at full health: bar 1.00
        // and 15 hit points.
        Assert.Contains("sound: info sound", Heard(() => screen = Do("click 8 0")));
        Assert.Contains("[info] [name 'Hero'] [picture Hero] [hp bar 1.00] [hp text '15']", screen);
        Assert.Contains("[crown] [move] [close]", screen);
        Assert.DoesNotContain("[info]", Do("press close"));
        // An enemy's panel names it but offers no move, attack or crown.
        screen = Do("click 0 6");
        Assert.Contains("[name 'Foot']", screen);
        Assert.DoesNotContain("[move]", screen);
        Assert.DoesNotContain("[attack]", screen);
        Assert.DoesNotContain("[crown]", screen);
    }

    [Fact]
    public void MoveCursorsStandOnFreeNeighboursAndAClickedOneMovesTheUnit()
    {
        Do("wait 4");
        Do("click 0 0");
        Assert.Contains("sound: action sound", Heard(() => Do("press move")));
        // Cursors stand on just tiles 0 1 and 1 0, compared after sorting by x.
        Assert.Equal(new[] { Tile(0, 1), Tile(1, 0) }, CursorTiles().OrderBy(t => t.transform.position.x));
        Assert.Contains("sound: cancel sound", Heard(() => Do("press cancel")));
        Assert.Empty(CursorTiles());
        Do("click 0 0");
        Do("press move");
        // Row 9 has no real tile, so this click has to pass without an exception while the move
        // cursors are up.
        Assert.DoesNotContain("exception", Heard(() => Do("click 9 0")));
        // Clicking a cursor tile moves the unit, and the returned screen shows the turn counter.
        Assert.Contains("turns: player 1, opponent 2", Do("click 1 0"));
        Do("wait 0.1");
        // One frame later the unit reports tile 1 0 as its location and tile 0 0 is empty.
        Assert.Equal(Tile(1, 0), On(1, 0).GetComponent<UnitController>().CurrentLocation());
        Assert.True(On(0, 0) == null);
    }

    [Fact]
    public void ExecuteDealsTheAttackAndAFallenUnitLeavesAndIsCounted()
    {
        var foot = Unit(2, "Foot");
        Put(foot, 0, 1);
        Do("wait 4");
        // The damage is chosen so that, together with the attacker's Attack(), it comes to 12,
        // which this test expects to fell the Foot in one blow.
        Battle(foot).Damage(12 - Battle(On(0, 0)).Attack());
        Assert.Contains("[attack]", Do("click 0 0"));
        Do("press attack");
        // The attack cursor marks only the one enemy in reach.
        Assert.Equal(new[] { Tile(0, 1) }, CursorTiles());
        Assert.Contains("turns: player 1, opponent 2", Do("press execute"));
        Assert.True(foot == null);
        // The fallen Foot is counted in the CPU controller's _DeathUnit.
        Assert.Single(Cpu._DeathUnit);
        Assert.Empty(CursorTiles());
    }

    [Fact]
    public void AUnitAttacksAtItsMaximumOnlyOnTheTileOfItsTypeNumber()
    {
        var dog = Unit(1, "Dog");
        var tiles = Object.FindObjectsOfType<HexTileController>().Select(t => t.gameObject).Where(t => t.transform.position.z > 1).ToArray();
        var river = tiles.First(t => t.name == "River");
        Put(dog, 0, 0);
        dog.transform.position = river.transform.position;
        Do("wait 0.1");
        // On the River tile the Dog attacks for 5 and on Coal for 3, and once the Dog leaves, the
        // River tile holds no unit.
        Assert.Equal((5, dog, river), (Battle(dog).Attack(), river.GetComponent<HexTileController>().Unit(), dog.GetComponent<UnitController>().CurrentLocation()));
        dog.transform.position = tiles.First(t => t.name == "Coal").transform.position;
        Do("wait 0.1");
        Assert.Equal(3, Battle(dog).Attack());
        Assert.True(river.GetComponent<HexTileController>().Unit() == null);
    }

    [Fact]
    public void TheCpuTakesOneStepTowardThePlayerThenHandsTheTurnBack()
    {
        Do("wait 4");
        Do("click 0 0");
        Do("press move");
        Do("click 1 0");
        // The move ends the player's turn, so the opponent banner follows 1.6 seconds later.
        Assert.Contains("[opponent turn]", Do("wait 1.6"));
        var foot = Unit(2, "Foot");
        Do("wait 3.3");
        // The Foot is still on tile 0 6 after 3.3 seconds and has reached 0 5 within 0.2 more;
        // only z is compared.
        Assert.Equal(Tile(0, 6).transform.position.z, foot.transform.position.z);
        Do("wait 0.2");
        Assert.Equal(Tile(0, 5).transform.position.z, foot.transform.position.z);
        // The counter then reads player 3, opponent 2, and the player banner comes back.
        Assert.Contains("turns: player 3, opponent 2", Do("wait 2"));
        Assert.Contains("[player turn]", Do("wait 1.6"));
        // Once that banner has passed, the moved unit on 1 0 can be clicked again.
        Assert.Contains("[info]", Do("wait 2") + Do("click 1 0"));
    }

    [Fact]
    public void AFallenKingEndsTheMatchWithTheOverlayThenTheResultScene()
    {
        Do("wait 4");
        // Felling the CPU king brings the finished overlay, and half a second later WinScene
        // prints the result and the player's line-up.
        Battle(Unit(2, "Hero")).Damage(99);
        Assert.Contains("[finished]", Do("wait 1.6"));
        Assert.Contains("scene WinScene\nresult: win, your line-up 1 2 3 4 7", Do("wait 0.5"));
    }

    [Fact]
    public void TheFinishIconAsksFirstThenNoKeepsPlayingAndYesQuits()
    {
        // The finish icon works at once, with no wait, and its question replaces the icon until it
        // is answered.
        var screen = Do("press finish");
        Assert.Contains("[finish message] [yes] [no]", screen);
        Assert.DoesNotContain("[finish]", screen);
        screen = Do("press no");
        Assert.Contains("[finish]", screen);
        Assert.DoesNotContain("[finish message]", screen);
        // Answering no leaves the flag unset; only yes quits.
        Assert.False(Application.quitRequested);
        Do("press finish");
        Do("press yes");
        Assert.True(Application.quitRequested);
    }
}
