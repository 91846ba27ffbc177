/*
 * Runs an incident that finds a map-edge cell from which the colony can be reached, generates a
 * villager pawn for the first Spacer faction, and shows a dialog describing it. Accepting spawns
 * the pawn at that cell and makes it a colonist. Rejecting passes the unspawned pawn to the world
 * pawns. The description is built by CreateWandererText, which calls AppendStats, which calls
 * three section appenders, and each section opens with a CreateTitle heading.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Verse;
using RimWorld;
using RimWorld.Planet;

namespace Cyvoto
{
    public class Cyvoto_WandererJoin : IncidentWorker
    {
        const float RelationWithColonistWeight = 20f;

        public override bool TryExecute(IncidentParms parms)
        {
            IntVec3 edgeCell;
            Map map = (Map)parms.target;
            // If no edge cell can reach the colony, the incident fails here, before any pawn is
            // generated, so nothing is left to clean up.
            if (!CellFinder.TryFindRandomEdgeCellWith(c => map.reachability.CanReachColony(c), map, CellFinder.EdgeRoadChance_Neutral, out edgeCell))
                return false;
            // The list has one entry, so RandomElement always yields Villager; adding kinds to the
            // list would widen the choice.
            PawnKindDef villager = new List<PawnKindDef>()
            {
                PawnKindDefOf.Villager
            }.RandomElement();

            Faction faction = Find.FactionManager.FirstFactionOfDef(FactionDefOf.Spacer);
            // The pawn joins the player faction only on accept; RelationWithColonistWeight raises
            // the chance of a family tie to an existing colonist.
            var request = new PawnGenerationRequest(villager, faction, PawnGenerationContext.NonPlayer, -1, false, false, false, false, true, false, RelationWithColonistWeight, false, true, true, false, false, null, null, null, null, null, null);
            Pawn pawn = PawnGenerator.GeneratePawn(request);
            DiaNode diaNode = new DiaNode(CreateWandererText(pawn));
            DiaOption acceptOption = new DiaOption("Cyvoto_WandererJoin_Accept".Translate());
            // The closure captures pawn, edgeCell and map, so nothing is spawned until the player
            // accepts. The pawn is spawned first, then moved to the player faction, then the
            // camera jumps to it.
            acceptOption.action = delegate ()
            {
                GenSpawn.Spawn(pawn, edgeCell, map);
                pawn.SetFaction(Faction.OfPlayer, null);
                Find.CameraDriver.JumpToVisibleMapLoc(edgeCell);
            };
            // resolveTree closes the dialog once the option is chosen.
            acceptOption.resolveTree = true;
            diaNode.options.Add(acceptOption);
            DiaOption rejectOption = new DiaOption("Cyvoto_WandererJoin_Reject".Translate());
            rejectOption.action = delegate ()
            {
                // A rejected pawn was generated but never spawned; Decide lets the world-pawn
                // system choose whether to keep or discard it.
                Find.WorldPawns.PassToWorld(pawn, PawnDiscardDecideMode.Decide);
            };
            rejectOption.resolveTree = true;
            diaNode.options.Add(rejectOption);
            // TryExecute returns true as soon as the dialog is queued, whichever option the player
            // picks later.
            Find.WindowStack.Add(new Dialog_NodeTree(diaNode, true, true, null));
            return true;
        }

        private string CreateWandererText(Pawn pawn)
        {
            // The translated template gets six arguments: full name, lowercased title, biological
            // age, body type, crown type and hair label, and the result is adjusted for the pawn.
            StringBuilder stringBuilder = new StringBuilder(GenText.AdjustedFor("Cyvoto_WandererJoin".Translate(pawn.Name.ToStringFull, pawn.story.Title.ToLower(), pawn.ageTracker.AgeBiologicalYears, pawn.story.bodyType, pawn.story.crownType, pawn.story.hairDef.label), pawn));
            string extraInformation = "";
            // Text is appended only when the pawn has relations with colonists; otherwise
            // extraInformation stays empty.
            PawnRelationUtility.TryAppendRelationsWithColonistsInfo(ref extraInformation, pawn);
            stringBuilder.Append(extraInformation);
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            AppendStats(stringBuilder, pawn);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The sections come in a fixed order, incapable work, traits, then passions, with a blank
        /// line between each.
        /// </summary>
        private void AppendStats(StringBuilder sb, Pawn pawn)
        {
            AppendDisabledWorkTags(sb, pawn.story.CombinedDisabledWorkTags);
            sb.AppendLine();
            sb.AppendLine();
            AppendTraits(sb, pawn.story.traits.allTraits);
            sb.AppendLine();
            sb.AppendLine();
            AppendPassions(sb, pawn.skills.skills);
        }

        private void AppendDisabledWorkTags(StringBuilder sb, WorkTags disabledWorkTags)
        {
            sb.Append(CreateTitle("IncapableOf".Translate()));
            sb.AppendLine();
            if (disabledWorkTags == WorkTags.None)
            {
                sb.Append("(" + "NoneLower".Translate() + ")");
            }
            else
            {
                int count = 0;
                bool first = true;
                // None is skipped because it is zero, so the mask test would match it for any
                // value. Only flags whose bits are all set in disabledWorkTags are listed.
                foreach (WorkTags workTags in Enum.GetValues(typeof(WorkTags)))
                {
                    if (workTags != WorkTags.None && (disabledWorkTags & workTags) == workTags)
                    {
                        // count and first both change after the first match; the first label
                        // keeps its capital, later ones are lowercased after a comma, e.g.
                        // "Violent, cleaning".
                        if (count > 0)
                        {
                            sb.Append(", ");
                        }
                        if (!first)
                        {
                            sb.Append(workTags.LabelTranslated().ToLower());
                        }
                        else
                        {
                            sb.Append(workTags.LabelTranslated());
                        }
                        count++;
                        first = false;
                    }
                }
            }
        }

        private void AppendTraits(StringBuilder sb, List<Trait> traits)
        {
            sb.Append(CreateTitle("Traits".Translate()));
            // Each trait goes on its own line under the title. An empty list leaves only the
            // title, with no "none" marker.
            foreach (Trait trait in traits)
            {
                sb.AppendLine();
                sb.Append(trait.LabelCap);
            }
        }

        private void AppendPassions(StringBuilder sb, List<SkillRecord> skills)
        {
            sb.Append(CreateTitle("Cyvoto_Passion".Translate()));
            sb.AppendLine();
            // The "none" text appears only for an empty skill list. If skills exist but none has a
            // passion, the section is left blank after its title.
            if (skills.Count == 0)
            {
                sb.Append("(" + "NoneLower".Translate() + ")");
            }
            else
            {
                int count = 0;
                foreach (SkillRecord skill in skills)
                {
                    if (skill.passion > Passion.None)
                    {
                        if (count > 0)
                        {
                            sb.Append(", ");
                        }
                        // Passion.None is the lowest value, so both minor and major pass the test
                        // above. For example, major Shooting and minor Cooking give
                        // "Shooting(major), Cooking(minor)", using the translated words.
                        sb.Append(skill.def.skillLabel + (skill.passion == Passion.Major ? "(" + "Cyvoto_PassionMajor".Translate() + ")" : "(" + "Cyvoto_PassionMinor".Translate() + ")"));
                        count++;
                    }
                }
            }
        }

        private string CreateTitle(string title)
        {
            // Unity rich-text tags make the heading bold at size 18.
            return "<b><size=18>" + title + "</size></b>";
        }
    }
}
