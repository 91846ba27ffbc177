// Plays the game's part: loads this mod folder, fires the incident and picks the option in args[0].
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RimWorld;
using Verse;

Translator.LoadKeyed(".");
// Reads the worker class name from the incident def, so the example runs whichever class the def
// names; only the first workerClass element is used.
string worker = XDocument.Load("Defs/IncidentDefs/Cyvoto_WandererJoin.xml").Descendants("workerClass").First().Value;
// The name must be a full type name found in Cyvoto.dll; otherwise GetType returns null and
// CreateInstance throws.
var incident = (IncidentWorker)Activator.CreateInstance(Assembly.LoadFrom("Assemblies/Cyvoto.dll").GetType(worker));
var pawn = new Pawn
{
    kindDef = PawnKindDefOf.Villager,
    Name = new Name { ToStringFull = "Mara Lind" },
    gender = Gender.Female,
    ageTracker = { AgeBiologicalYears = 34 },
    story = { Title = "Herbalist", bodyType = "thin", crownType = "narrow", hairDef = new HairDef { label = "braided" }, CombinedDisabledWorkTags = WorkTags.Violent | WorkTags.Hauling, traits = { allTraits = { new Trait { LabelCap = "Night owl" } } } },
    skills = { skills = { new SkillRecord { def = new SkillDef { skillLabel = "Plants" }, passion = Passion.Major }, new SkillRecord { def = new SkillDef { skillLabel = "Medicine" }, passion = Passion.Minor } } },
};
// The pawn must be among the world pawns before the incident fires, because the stub generator
// takes the first world pawn of the Villager kind.
Find.WorldPawns.Add(pawn);
if (!incident.TryExecute(new IncidentParms { target = new Map(30) }))
{
    Console.WriteLine("No edge cell can reach the colony.");
    return;
}
// The incident's dialog is expected as the first window on the stack.
DiaNode node = Find.WindowStack[0].node;
Console.WriteLine(node.text + "\n\nOptions: " + string.Join(", ", node.options.Select(o => o.text)));
// args[0] must match an option's text exactly, such as "Accept"; with no argument, or no match,
// this line throws.
node.options.First(o => o.text == args[0]).action();
// Map is set only by spawning, so a null Map means the pawn was not accepted onto the map.
Console.WriteLine(pawn.Map != null ? "Joined the colony at " + pawn.Position : "Went to the world's pawns.");
