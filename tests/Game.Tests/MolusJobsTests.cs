using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

/// <summary>
/// Jobs 9-12 (pick-ups, the bag and moluses on the hero, throws, moving moluses and emitters) played through
/// the host on the levels of StreamingAssets, then the rules they rest on. Script tokens: R L U D a move (2 s),
/// r l u d an aim (0.3 s), S Space (1 s), | a screen, W 2 s, w 0.5 s, . 0.05 s; "a:b" is the host command "a b".
/// </summary>
public class MolusJobsTests
{
    /// <summary>Plays a level: 1-1 as a new player, any other from level select once 1-1 is won.</summary>
    static string[] Play(int chapter, int level, string script)
    {
        string data = HostRun.NewDataFolder(), start = "wait 9;";
        if (chapter > 1 || level > 1)
        {
            var user = new UserData { HasFinishedLevel1 = true, CurrentChapter = chapter };
            using (var file = File.Create(Path.Combine(data, "UserData.bin"))) // as SaveGameHelper saves it (Binary, File)
                new BinaryFormatter().Serialize(file, user);
            start = "wait 6;click LevelButton " + level + ";wait 9;";
        }
        string output = HostRun.Play(start + string.Join(";", script.Split(' ').Select(Command)), data);
        return output.Split("scene GameScene").Skip(1).ToArray();
    }

    static string Command(string t) => t switch
    {
        "R" or "L" or "U" or "D" or "r" or "l" or "u" or "d" => "key " + Arrow(t) + (char.IsUpper(t[0]) ? ";wait 2" : ";wait 0.3"),
        "S" => "key Space;wait 1",
        "|" => "screen",
        "W" => "wait 2",
        "w" => "wait 0.5",
        "." => "wait 0.05",
        _ => t.Replace(':', ' '),
    };

    static string Arrow(string t) => char.ToUpper(t[0]) switch { 'R' => "RightArrow", 'L' => "LeftArrow", 'U' => "UpArrow", _ => "DownArrow" };

    /// <summary>Whether a line of the screen (not of the game's log, printed after the last) shows that thing (on that tile).</summary>
    static bool Seen(string screen, string what, string tile = "") =>
        screen.Split('\n').Any(l => l.Length > 0 && char.IsLower(l[0]) && l.Contains(what) && l.Contains(tile));

    [Fact]
    public void Job09_PickingUpTheObjectRemovesItAndBlinksItsObjectiveIndicator()
    {
        string[] s = Play(1, 1, "u" + string.Concat(Enumerable.Repeat(" . |", 12)) + " W |");
        Assert.Contains(s, x => Seen(x, "ObjectiveIndicator ObjectiveFulfil"));
        Assert.Contains(s, x => Seen(x, "sound FX PickFloatingObject"));
        Assert.True(Seen(s[^1], "HeroPrefab/Sprite", "(2,2)") && Seen(s[^1], "ObjectiveIndicator ObjectiveNotFulfiled"));
        Assert.False(Seen(s[^1], "FloatingObjectPrefab"));
    }

    [Fact]
    public void Job10_AManualMolusGoesToTheBagWithItsChargesAndSpaceFreezesTheHero()
    {
        // 1-5: MolusFreeze (3 charges, 2 turns) on (3,2); a move pressed while frozen is not taken, one after is.
        string[] s = Play(1, 5, "R R U | key:Space w d | W D |");
        Assert.True(Seen(s[0], "MolusFreeze Button") && Seen(s[0], "BadgeText \"3\""));
        Assert.True(Seen(s[1], "BadgeText \"2\"") && Seen(s[1], "EffectiveMolusOnHeroImage MolusFreeze"));
        Assert.True(Seen(s[1], "ImpactParticleSystem", "(3,2)") && Seen(s[1], "HeroPrefab/Sprite", "(3,2)"));
        Assert.True(Seen(s[2], "HeroPrefab/Sprite", "(3,1)"));
        Assert.False(Seen(s[2], "EffectiveMolusOnHeroImage"));
    }

    [Fact]
    public void SpaceTakesTheBagsOneMolusFromAnySlot()
    {
        // 1-5: MolusHalfFreeze (1,2) goes to slot 1, MolusFreeze (3,2) to slot 2; once slot 1 is used, Space takes slot 2.
        string[] s = Play(1, 5, "U D R R U click:MolusHalfFreeze:Button W S |");
        Assert.True(Seen(s[0], "EffectiveMolusOnHeroImage MolusFreeze") && Seen(s[0], "BadgeText \"2\""));
    }

    [Theory]
    [InlineData("r key:Space")]  // the selection starts on the hero (6,1)
    [InlineData("mouse:940:60")] // tile (7,1) on screen: camera at (5,4), 120 px a tile
    public void Job11_AThrowOnTheChosenTileFreezesTheNpcThere(string pick)
    {
        // 1-5: TargetFreeze (circle, radius 2) from (6,1) on the static NPC (7,1).
        string[] s = Play(1, 5, "R R R R R S | " + pick + " wait:1 |");
        Assert.True(Seen(s[0], "WaterHighlight x6", "(4,1) (5,1) (5,2) (6,2) (6,3) (7,1)") && Seen(s[0], "WaterSelectable", "(6,1)"));
        Assert.True(Seen(s[1], "ImpactParticleSystem", "(7,1)") && Seen(s[1], "NPCStaticPrefab/Badge", "(7,1)"));
        Assert.True(Seen(s[1], "sound FX NPCHit"));
        Assert.False(Seen(s[1], "WaterHighlight"));
    }

    [Fact]
    public void Job12_TheEmittedBoomerangLoopsHitsTheStaticNpcAndGoes()
    {
        // 1-7: the boomerang man on (3,0) throws on turn 2; it hits the static NPC on (2,6).
        string[] s = Play(1, 7, "U | U | U | U | U |");
        Assert.False(Seen(s[0], "MomoBoomerang"));
        Assert.True(Seen(s[1], "MomoBoomerang", "(4,2)") && Seen(s[2], "MomoBoomerang", "(5,5)"));
        Assert.True(Seen(s[3], "ImpactParticleSystem", "(2,6)") && Seen(s[3], "NPCStaticPrefab/Badge", "(2,6)"));
        Assert.False(Seen(s[4], "MomoBoomerang"));
    }

    // The rules the jobs rest on

    [Fact]
    public void AFullBagRefusesTheMolusWithAWarning()
    {
        // 1-5: TargetFreeze and 2MovePerTurn fill both slots; the DipNet on (6,3) is refused.
        string[] s = Play(1, 5, "R R R R R U key:UpArrow w |");
        Assert.True(Seen(s[0], "BagIsFull", "(6,3)") && Seen(s[0], "sound FX Error"));
        Assert.True(Seen(s[0], "MolusTargetFreeze Button") && Seen(s[0], "Molus2MovePerTurn Button"));
        Assert.False(Seen(s[0], "MolusTargetDipNet Button"));
    }

    [Fact]
    public void TheWaterGunsChargesGoOneAThrowAndEachAimStartsFromTheHero()
    {
        // 3-1: WaterGun (3 charges) from (4,2) on the static NPC (5,2); from (3,2) on the empty tile (4,2);
        // from (4,2) on nothing; then Space no longer takes it out and its slot cannot be clicked. Space once a
        // molus is used in a turn leaves the moves open.
        string[] s = Play(3, 1, "R R R | S r key:Space wait:0.8 | W key:Space W L S r | key:Space wait:0.8 | W R S key:Space w | W L S |");
        Assert.True(Seen(s[0], "BadgeText \"3\""));
        Assert.True(Seen(s[1], "BadgeText \"2\"") && Seen(s[1], "ImpactParticleSystem", "(5,2)"));
        Assert.True(Seen(s[2], "WaterSelectable", "(4,2)"));
        Assert.False(Seen(s[2], "BadgeText"));
        Assert.True(Seen(s[3], "sound FX ThrowOnWater"));
        Assert.False(Seen(s[3], "ImpactParticleSystem", "(4,2)"));
        Assert.True(Seen(s[4], "sound FX ThrowOnNothing"));
        Assert.False(Seen(s[5], "EffectiveMolusOnHeroImage") || Seen(s[5], "WaterHighlight"));
        Assert.True(Seen(s[5], "MolusTargetWaterGun Button off"));
    }

    [Fact]
    public void TheBoardLastsFiveTurnsThenTheHeroSwimsAgain()
    {
        // 1-4: the hero swims onto the board on (3,2) and is on it there.
        string[] s = Play(1, 4, "U W | D | U | D | U | D |");
        Assert.True(Seen(s[0], "HeroOnPoolBoardPrefab/Sprite", "(3,2)") && Seen(s[0], "image Badge Badge_5"));
        Assert.True(Seen(s[4], "HeroOnPoolBoardPrefab/Sprite") && Seen(s[4], "EffectiveMolusOnHeroImage MolusSize1x2PoolBoard"));
        Assert.True(Seen(s[5], "HeroPrefab/Sprite", "(3,1)"));
        Assert.False(Seen(s[5], "HeroOnPoolBoardPrefab") || Seen(s[5], "EffectiveMolusOnHeroImage"));
    }

    [Fact]
    public void AnEmitterWaitsATurnEmitsAndEmitsAgainOnceItsFishHasHit()
    {
        // 2-1: the fish emitter on (0,3) (SkipXTurns 1); its fish hits the static NPC on (5,3).
        string[] s = Play(2, 1, "R | L | R | L | R | L |");
        Assert.False(Seen(s[0], "MomoFish"));
        Assert.True(Seen(s[1], "MomoFish", "(2,3)") && Seen(s[2], "MomoFish", "(4,3)"));
        Assert.True(Seen(s[3], "ImpactParticleSystem", "(5,3)"));
        Assert.False(Seen(s[4], "MomoFish"));
        Assert.True(Seen(s[5], "MomoFish", "(2,3)"));
    }

    [Fact]
    public void AMovingMolusLeavesTheBoardAtItsEdge()
    {
        // 3-1: the sea wave on (5,4) goes up to the top row and off.
        string[] s = Play(3, 1, "R | L | R |");
        Assert.True(Seen(s[0], "MovingMolusSeaWave", "(5,6)") && Seen(s[1], "MovingMolusSeaWave", "(5,7)"));
        Assert.False(Seen(s[2], "MovingMolusSeaWave", "(5,"));
    }
}
