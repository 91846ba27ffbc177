/*
 * Checks the wanderer-join incident against the stubbed game. Each test clears the static world
 * pawns and window stack, then builds a pawn and fires the incident through Fire on a 3×3 map.
 * Afterwards it reads, or invokes, the dialog found at index 0 of the window stack. WallInAllBut
 * cuts off every cell but one, which decides the edge cell the incident may pick.
 */
using System.Linq;
using RimWorld;
using Verse;
using Xunit;

namespace Cyvoto.Tests;

public class WandererJoinTests
{
    /// <summary>
    /// A 3×3 map has eight edge cells and a single inner cell, (1,0,1).
    /// </summary>
    readonly Map map = new Map(3);
    Pawn pawn;

    // The tests run in tests/bin/Debug/net10.0.
    static WandererJoinTests() => Translator.LoadKeyed("../../../..");

    /// <summary>
    /// Find's members are static and shared, so without this clearing one test's pawns and windows
    /// would leak into the next.
    /// </summary>
    public WandererJoinTests()
    {
        Find.WorldPawns.Clear();
        Find.WindowStack.Clear();
    }

    DiaNode Dialog => Find.WindowStack[0].node;

    /// <summary>
    /// i runs from 0 to 8, giving x = i % 3 and z = i / 3, so all nine cells are cut off (i = 5
    /// gives (2,0,1)); then only open is put back.
    /// </summary>
    void WallInAllBut(IntVec3 open)
    {
        for (int i = 0; i < 9; i++)
            map.reachability.cutOff.Add(new IntVec3(i % 3, 0, i / 3));
        map.reachability.cutOff.Remove(open);
    }

    bool Fire(WorkTags disabledWorkTags, params Passion[] passions)
    {
        pawn = new Pawn
        {
            kindDef = PawnKindDefOf.Villager,
            Name = new Name { ToStringFull = "Ann Lee" },
            gender = Gender.Female,
            ageTracker = { AgeBiologicalYears = 31 },
            story = { Title = "Farmer", bodyType = "thin", crownType = "narrow", hairDef = new HairDef { label = "red" }, CombinedDisabledWorkTags = disabledWorkTags, traits = { allTraits = { new Trait { LabelCap = "Kind" }, new Trait { LabelCap = "Tough" } } } },
        };
        // Skill names follow their index, so passions Major, None, Minor give Skill0(major) and
        // Skill2(minor) in the first test, and the skill with no passion is not listed.
        pawn.skills.skills.AddRange(passions.Select((passion, i) => new SkillRecord { def = new SkillDef { skillLabel = "Skill" + i }, passion = passion }));
        Find.WorldPawns.Add(pawn);
        return new Cyvoto_WandererJoin().TryExecute(new IncidentParms { target = map });
    }

    [Fact]
    public void OfferTellsWhoTheWandererIs()
    {
        Assert.True(Fire(WorkTags.Violent | WorkTags.Cleaning | WorkTags.Hauling, Passion.Major, Passion.None, Passion.Minor));
        Assert.StartsWith("Ann Lee, a farmer of 31 years, asks to join your colony; she has a thin body, a narrow head and red hair.", Dialog.text);
        Assert.Contains("Incapable of</size></b>\nViolent, cleaning, hauling\n", Dialog.text);
        Assert.Contains("Traits</size></b>\nKind\nTough\n", Dialog.text);
        Assert.EndsWith("Passions</size></b>\nSkill0(major), Skill2(minor)", Dialog.text);
        Assert.Equal(new[] { "Accept", "Reject" }, Dialog.options.Select(o => o.text));
    }

    [Fact]
    public void AcceptSpawnsThePawnAtAnEdgeCellThatReachesTheColony()
    {
        // (0,0,1) is the only reachable cell and lies on the edge, so acceptance must spawn the
        // pawn there.
        WallInAllBut(new IntVec3(0, 0, 1));
        Fire(WorkTags.None);
        Dialog.options[0].action();
        Assert.Equal(new IntVec3(0, 0, 1), pawn.Position);
        Assert.Same(map, pawn.Map);
        Assert.Same(Faction.OfPlayer, pawn.Faction);
        Assert.Equal(pawn.Position, Find.CameraDriver.Position);
    }

    [Fact]
    public void RejectPassesThePawnToTheWorld()
    {
        Fire(WorkTags.None);
        Dialog.options[1].action();
        Assert.Contains(pawn, Find.WorldPawns);
        Assert.Null(pawn.Map);
        Assert.NotSame(Faction.OfPlayer, pawn.Faction);
    }

    [Fact]
    public void FailsWithoutDialogWhenOnlyAnInnerCellReachesTheColony()
    {
        // Only the inner cell stays reachable, so no edge cell passes and the incident fails
        // before any dialog, leaving the pawn in the world.
        WallInAllBut(new IntVec3(1, 0, 1));
        Assert.False(Fire(WorkTags.None));
        Assert.Empty(Find.WindowStack);
        Assert.Contains(pawn, Find.WorldPawns);
    }

    [Fact]
    public void NoDisabledWorkAndNoSkillsReadNone()
    {
        Fire(WorkTags.None);
        Assert.Contains("Incapable of</size></b>\n(none)", Dialog.text);
        Assert.EndsWith("Passions</size></b>\n(none)", Dialog.text);
    }
}
