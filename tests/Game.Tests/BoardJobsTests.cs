using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>
/// Jobs 4 to 7 (hero moves, computer turn, lose, portals) played through the host on levels 1-1 to 1-6, and
/// the board rules they rest on: swimmers' paths in a turn, bounce-backs, drowning, shared tiles.
/// </summary>
public class BoardJobsTests
{
    const string Next = "wait 4;key RightArrow;wait 8;";
    static readonly string To12 = "wait 8;" + Keys("U U U") + Next;
    static readonly string To13 = To12 + Keys("R R R R R R U") + Next;
    static readonly string To14 = To13 + Keys("L L U") + Next;
    static readonly string To16 = To14 + Keys("U U U U") + Next + Keys("R R R R R S R S U U U U U") + Next;

    /// <summary>Key presses, a turn each: "U R S" is UpArrow, RightArrow, Space.</summary>
    static string Keys(string keys) => string.Concat(keys.Split(' ').Select(k => "key "
        + new Dictionary<string, string> { ["U"] = "UpArrow", ["D"] = "DownArrow", ["L"] = "LeftArrow", ["R"] = "RightArrow", ["S"] = "Space" }[k] + ";wait 2.5;"));

    /// <summary>The `screen` prints of a run (the game's log trails the last one).</summary>
    static string[] Screens(string commands) => HostRun.Play(commands).Split("scene GameScene").Skip(1).ToArray();

    /// <summary>Each "Prefab/Part @x,y" is seen on that tile.</summary>
    static void Sees(string screen, params string[] items)
    {
        foreach (string item in items)
        {
            string[] p = item.Split('@');
            Assert.Matches(p[0] + @"[^\n]* \(" + p[1] + @"\)", screen);
        }
    }

    [Fact]
    public void Job04_HeroMovesByArrowSwipeAndAxisAndIsRefusedAtTheEdge()
    {
        string[] s = Screens("wait 8;key DownArrow;wait 0.3;screen;drag 640 300 640 500;wait 2.5;screen;"
            + "axis Move Horizontal 1;wait 0.2;axis Move Horizontal 0;wait 2.5;screen;key LeftArrow;wait 2.5;screen");
        Assert.Contains("sound FX Error", s[0]);
        Sees(s[0], "HeroPrefab/Sprite@2,1");
        Sees(s[1], "HeroPrefab/Sprite@2,2");
        Sees(s[2], "HeroPrefab/Sprite[^\\n]* r=270@3,2");
        Sees(s[3], "HeroPrefab/Sprite[^\\n]* r=90@2,2");
    }

    [Fact]
    public void Job05_BomberBoyWavesTravelAndThePlungerDives()
    {
        string[] s = Screens(To13 + "screen;" + Keys("L") + "screen;key RightArrow;wait 0.65;screen;wait 2;screen");
        Sees(s[0], "NPCPlungerPrefab/Badge@0,6");
        Sees(s[1], "NPCBomberBoyPrefab/Sprite@2,3", "MomoBomberBoyWave@2,3");
        Assert.DoesNotContain("NPCBomberBoyPrefab/Badge", s[1]);
        Sees(s[2], "NPCBomberBoyPrefab/Sprite NPCBomberBoy_1@2,3"); // its jump shows one frame after the other
        Sees(s[3], "NPCPlungerPrefab/Sprite@3,6", "NPCBomberBoyPrefab/Sprite@2,2",
            "MomoBomberBoyWave@2,4", "MomoBomberBoyWave r=270@3,3", "MomoBomberBoyWave r=90@1,3");
    }

    [Fact]
    public void Job06_SwimmingOntoAnNPCWhistlesAndRestartsTheLevel()
    {
        string[] s = Screens(To12 + Keys("R R R R R R") + "key RightArrow;wait 0.6;screen;wait 4;screen");
        Assert.Contains("sound FX Whistle", s[0]);
        Sees(s[0], "HeroPrefab/Sprite@8,1");
        Sees(s[1], "HeroPrefab/Sprite@1,1");
        Assert.Contains("\"I - 2\"", s[1]);
    }

    [Fact]
    public void Job07_PortalTakesTheHeroToPoolTwoAndTheCameraFollows()
    {
        string[] s = Screens(To16 + Keys("U U U U") + "screen;key UpArrow;wait 4;screen;wait 1.5;screen");
        Sees(s[0], "HeroPrefab/Sprite@1,5", "NPCStaticPrefab/Sprite@5,3");
        Assert.DoesNotContain("FloatingObjectPrefab", s[0]);
        Sees(s[1], "HeroPrefab/Sprite@8,1", "FloatingObjectPrefab FloatingObject@8,3");
        Assert.Contains("camera 8.5,3.5", s[1]);
        Assert.DoesNotContain("NPCStaticPrefab/Sprite", s[1]);
        Assert.DoesNotContain("NPCBreastStrokePrefab Shades", s[1] + s[2]); // no ripple from the pool left
    }

    [Fact]
    public void SwimmersGoStraightInACircleOrEveryOtherTurnAndShareATile()
    {
        string[] s = Screens(To12 + Keys("R L R") + "screen;" + Keys("L") + "screen");
        Sees(s[0], "NPCBreastStrokePrefab/Sprite@1,6", "NPCBackStrokePrefab/Sprite[^\\n]* r=90@1,4", "NPCLiloPrefab/Sprite@4,4");
        Sees(s[1], "NPCBreastStrokePrefab/Sprite[^\\n]* r=180@1,5", "NPCBackStrokePrefab/Sprite@1,5", "NPCLiloPrefab/Sprite@4,5");
    }

    [Fact]
    public void BoardsAndNoodlesSwimAndAThreateningNoodleDrownsASwimmer()
    {
        string[] s = Screens(To14 + "screen;" + Keys("L") + "screen");
        Sees(s[0], "NPCBreastStrokePrefab/Sprite@12,5");
        Sees(s[1], "NPC1x2OnPoolBoardPrefab/Sprite@7,2", "NPC1x2OnKayakPrefab/Sprite[^\\n]* r=180@9,3",
            "NPC2x1OnPoolNoodlePrefab/Sprite@11,4", "DrownParticleSystem@12,4");
        Assert.DoesNotContain("sprite NPCBreastStrokePrefab", s[1]);
    }

    abstract class Mover : IMoveableAIController
    {
        public TileCoordinates CurrentCoordinates { get; set; }
        public TileCoordinates ForseenCoordinates { get; set; }
        public bool IsThreateningCharacter { get; set; }
        public BounceBackTypeEnum ForseenBounceBackFromFrontalCrash { get; set; }
        public bool WillCompleteMove { get; set; }
        public List<TileCoordinates> GetCurrentOccupiedTiles() => new List<TileCoordinates> { CurrentCoordinates };
        public List<TileCoordinates> GetForseenOccupiedTiles() => new List<TileCoordinates> { ForseenCoordinates };
        public List<TileCoordinates> GetOccupiedTilesAtCoordAndDirection(TileCoordinates c, DirectionEnum d) => new List<TileCoordinates> { c };
        public int NbCompletedMoves => 0;
        public DirectionEnum CurrentDirection => DirectionEnum.Right;
        public DirectionEnum ForseenDirection => DirectionEnum.Right;
        public AbstractMoveableAIBaseBehaviour MoveableAIBehaviour => null;
        public bool HasMoveableAIBehaviour => true;
        public bool CanMove(int currentMove) => true;
        public void EndMove() { }
        public void UpdateForseenCoordinatesAndDirection(TileCoordinates c, DirectionEnum d) => ForseenCoordinates = c;
    }

    class Npc : Mover, IMoveableNPCController { }

    class Molus : Mover, IMoveablePoolObjectController { }

    /// <summary>"M" a moving molus, "T" a threatening NPC, "P" a passive one: the first swims from (1,1) to
    /// (2,1), the second the other way.</summary>
    [Theory]
    [InlineData("T", "T", "BounceBackAndGetDestroyed BounceBackAndGetDestroyed")]
    [InlineData("M", "M", "BounceBackAndGetDestroyed BounceBackAndGetDestroyed")]
    [InlineData("T", "P", "None BounceBackAndWait")]
    [InlineData("M", "P", "None BounceBackAndWait")]
    [InlineData("P", "P", "None None")]
    public void SwimmersHeadingEachOtherBounceBack(string first, string second, string bounces)
    {
        Mover Make(string kind, int from, int to)
        {
            Mover m = kind == "M" ? new Molus() : new Npc();
            (m.IsThreateningCharacter, m.CurrentCoordinates, m.ForseenCoordinates) = (kind == "T", new TileCoordinates(from, 1), new TileCoordinates(to, 1));
            return m;
        }
        var movers = new List<IMoveableAIController> { Make(first, 1, 2), Make(second, 2, 1) };
        typeof(GameManager).GetMethod("SetForseenBounceBack", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(new GameManager(), new object[] { movers.ToList() });
        Assert.Equal(bounces, string.Join(" ", movers.Select(m => m.ForseenBounceBackFromFrontalCrash)));
    }
}
