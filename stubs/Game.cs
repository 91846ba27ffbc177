// A plain stand-in for the game's assembly: only what the mod, the example and the tests call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace Verse
{
    public struct IntVec3
    {
        public int x, y, z;
        public IntVec3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public class Map
    {
        public int Size;
        public Reachability reachability = new Reachability();
        public Map(int size) => Size = size;
    }

    public class Reachability
    {
        // The cells walled off from the colony.
        public HashSet<IntVec3> cutOff = new HashSet<IntVec3>();
        public bool CanReachColony(IntVec3 cell) => !cutOff.Contains(cell);
    }

    public static class CellFinder
    {
        public const float EdgeRoadChance_Neutral = 0.5f;
        /// <summary>
        /// roadChance is ignored here, while the game uses it to favour edge cells where roads
        /// leave the map.
        /// </summary>
        public static bool TryFindRandomEdgeCellWith(Predicate<IntVec3> validator, Map map, float roadChance, out IntVec3 result)
        {
            var cells = new List<IntVec3>();
            int last = map.Size - 1;
            for (int i = 0; i < last; i++)
                cells.AddRange(new[] { new IntVec3(i, 0, 0), new IntVec3(last, 0, i), new IntVec3(last - i, 0, last), new IntVec3(0, 0, last - i) });
            cells.RemoveAll(c => !validator(c));
            result = cells.Count > 0 ? cells.RandomElement() : default(IntVec3);
            return cells.Count > 0;
        }
    }

    public static class GenCollection
    {
        static Random random = new Random();
        public static T RandomElement<T>(this IList<T> list) => list[random.Next(list.Count)];
    }

    public enum Gender { Male, Female }

    public class Name { public string ToStringFull; }

    public class Pawn
    {
        public PawnKindDef kindDef;
        public Name Name;
        public Gender gender;
        public StoryTracker story = new StoryTracker();
        public AgeTracker ageTracker = new AgeTracker();
        public SkillTracker skills = new SkillTracker();
        public Faction Faction;
        // Set once spawned.
        public Map Map;
        public IntVec3 Position;
        public void SetFaction(Faction faction, Pawn recruiter) => Faction = faction;
    }

    public static class GenSpawn
    {
        public static void Spawn(Pawn pawn, IntVec3 cell, Map map) { pawn.Position = cell; pawn.Map = map; }
    }

    public static class GenText
    {
        public static string AdjustedFor(string text, Pawn pawn) => text.Replace("[he]", pawn.gender == Gender.Female ? "she" : "he");
    }

    public static class Translator
    {
        // The game's own strings; LoadKeyed adds a mod's.
        static Dictionary<string, string> keyed = new Dictionary<string, string>
        {
            { "IncapableOf", "Incapable of" },
            { "Traits", "Traits" },
            { "NoneLower", "none" },
        };
        // Reads a mod folder's English Keyed files, as the game does once at start.
        public static void LoadKeyed(string modFolder)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(modFolder, "Languages/English/Keyed"), "*.xml"))
                foreach (XElement element in XDocument.Load(file).Root.Elements())
                    keyed[element.Name.LocalName] = element.Value;
        }
        public static string Translate(this string key, params object[] args) => keyed.TryGetValue(key, out string text) ? string.Format(text, args) : key;
        public static string LabelTranslated(this WorkTags tags) => tags.ToString();
    }

    public class DiaNode
    {
        public string text;
        public List<DiaOption> options = new List<DiaOption>();
        public DiaNode(string text) => this.text = text;
    }

    public class DiaOption
    {
        public string text;
        public Action action;
        public bool resolveTree;
        public DiaOption(string text) => this.text = text;
    }

    public class Dialog_NodeTree
    {
        public DiaNode node;
        /// <summary>
        /// The last three arguments are dropped, while the game's window uses them for its title
        /// and how it takes input.
        /// </summary>
        public Dialog_NodeTree(DiaNode node, bool delayInteractivity, bool radioMode, string title) => this.node = node;
    }

    public class WindowStack : List<Dialog_NodeTree> { }

    public class CameraDriver
    {
        public IntVec3 Position;
        public void JumpToVisibleMapLoc(IntVec3 cell) => Position = cell;
    }

    public static class Find
    {
        public static FactionManager FactionManager = new FactionManager();
        public static CameraDriver CameraDriver = new CameraDriver();
        public static WorldPawns WorldPawns = new WorldPawns();
        public static WindowStack WindowStack = new WindowStack();
    }
}

namespace RimWorld
{
    public abstract class IncidentWorker { public abstract bool TryExecute(IncidentParms parms); }

    public class IncidentParms { public object target; }

    public class PawnKindDef { }

    public static class PawnKindDefOf { public static PawnKindDef Villager = new PawnKindDef(); }

    public class FactionDef { }

    public static class FactionDefOf { public static FactionDef Spacer = new FactionDef(); }

    public class Faction { public static Faction OfPlayer = new Faction(); }

    // The stand-in world holds no faction but the player's, which has no def.
    public class FactionManager { public Faction FirstFactionOfDef(FactionDef def) => null; }

    public enum PawnGenerationContext { NonPlayer }

    public class PawnGenerationRequest
    {
        public PawnKindDef kind;
        public Faction faction;
        // The stand-in uses no other option.
        public PawnGenerationRequest(PawnKindDef kind, Faction faction, params object[] options) { this.kind = kind; this.faction = faction; }
    }

    public static class PawnGenerator
    {
        // Reuses a world pawn of the kind, as the game may, taking it out of the world.
        public static Pawn GeneratePawn(PawnGenerationRequest request)
        {
            Pawn pawn = Find.WorldPawns.Find(p => p.kindDef == request.kind);
            Find.WorldPawns.Remove(pawn);
            pawn.SetFaction(request.faction, null);
            return pawn;
        }
    }

    public class StoryTracker
    {
        public string Title, bodyType, crownType;
        public HairDef hairDef;
        public WorkTags CombinedDisabledWorkTags;
        public TraitSet traits = new TraitSet();
    }

    public class HairDef { public string label; }

    public class TraitSet { public List<Trait> allTraits = new List<Trait>(); }

    public class Trait { public string LabelCap; }

    public class AgeTracker { public int AgeBiologicalYears; }

    public class SkillTracker { public List<SkillRecord> skills = new List<SkillRecord>(); }

    public class SkillRecord { public SkillDef def; public Passion passion; }

    public class SkillDef { public string skillLabel; }

    public enum Passion { None, Minor, Major }

    [Flags]
    public enum WorkTags { None = 0, Violent = 1, Cleaning = 2, Hauling = 4 }

    /// <summary>
    /// Empty body: nothing is appended, unlike the game, which adds the pawn's relations to the
    /// colonists to the text.
    /// </summary>
    public static class PawnRelationUtility { public static void TryAppendRelationsWithColonistsInfo(ref string text, Pawn pawn) { } }
}

namespace RimWorld.Planet
{
    public enum PawnDiscardDecideMode { Decide }

    public class WorldPawns : List<Pawn>
    {
        /// <summary>
        /// The mode is ignored and the pawn is always kept, while with Decide the game may discard
        /// the pawn instead.
        /// </summary>
        public void PassToWorld(Pawn pawn, PawnDiscardDecideMode mode) => Add(pawn);
    }
}
