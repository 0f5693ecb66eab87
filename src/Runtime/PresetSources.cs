/*
 * Holds a fixed lookup from a catalog kind and a preset name to the asset path of the stock
 * valuable that supplies that preset. Four kinds appear: "audio", "durability", "phys" and
 * "value". Each preset name repeats its kind as a prefix, such as "PhysAudio - ", "Durability ",
 * "PhysAttribute " or "Value ". Every path starts with "Valuables/" followed by a numbered folder
 * such as "01 Tiny". The table is built once, when the class is first used.
 */
using System.Collections.Generic;

namespace FortnitePirateToken.Runtime
{
    // Which stock valuable each preset is taken from, keyed by catalog kind and preset name.
    // "audio" covers a preset's sounds, "phys" its weight, "value" its worth, "durability"
    // how easily it breaks.
    internal static class PresetSources
    {
        /// <summary>
        /// Keys use value-tuple equality with default string comparison, so a lookup must match
        /// both strings exactly, including case, spacing and the trailing plus signs that separate
        /// grades such as "Heavy", "Heavy+" and "Heavy++". Reading an unlisted pair through the
        /// indexer throws KeyNotFoundException, while TryGetValue returns false instead. The tuple
        /// element names on the field type play no part in equality. readonly fixes only the
        /// field's reference, so entries added or replaced at runtime are seen by every reader.
        /// </summary>
        public static readonly Dictionary<(string kind, string name), string> Map =
            new Dictionary<(string, string), string>
            {
                // The initializer assigns through the indexer, so a key written twice would keep
                // its later value instead of throwing. Paths may repeat across keys: "Valuable
                // Arctic Coffee Cup" serves "PhysAudio - Ceramic Small", "Durability Weak",
                // "PhysAttribute Light+" and "Value Medium", so one valuable can supply several
                // kinds. Entries are grouped by kind and sorted by name, which helps reading but
                // does not affect lookups.
                [("audio", "PhysAudio - Alchemy Table")] = "Valuables/05 Wide/Valuable Wizard Alchemy Station",
            [("audio", "PhysAudio - Balloon")] = "Valuables/03 Medium/Valuable Museum Handface",
            [("audio", "PhysAudio - Barrel")] = "Valuables/03 Medium/Valuable Arctic Propane Tank",
            [("audio", "PhysAudio - Basket ball")] = "Valuables/02 Small/Valuable Museum Cube ball",
            [("audio", "PhysAudio - Bottle Pack")] = "Valuables/03 Medium/Valuable Arctic Sample Six Pack",
            [("audio", "PhysAudio - Cardboard")] = "Valuables/03 Medium/Valuable Museum MonkeyBox",
            [("audio", "PhysAudio - Cauldron box")] = "Valuables/04 Big/Valuable Wizard Cauldron Box",
            [("audio", "PhysAudio - Ceramic Big")] = "Valuables/04 Big/Valuable Manor Vase Big",
            [("audio", "PhysAudio - Ceramic Medium")] = "Valuables/03 Medium/Valuable Manor Kettle",
            [("audio", "PhysAudio - Ceramic Small")] = "Valuables/01 Tiny/Valuable Arctic Coffee Cup",
            [("audio", "PhysAudio - Computer")] = "Valuables/03 Medium/Valuable Arctic 3D Printer",
            [("audio", "PhysAudio - Concrete")] = "Valuables/02 Small/Valuable Desert Fossil",
            [("audio", "PhysAudio - Egg")] = "Valuables/04 Big/Valuable Museum Egg",
            [("audio", "PhysAudio - Fire Extinguisher")] = "Valuables/03 Medium/Valuable Arctic Fire Extinguisher",
            [("audio", "PhysAudio - Flamethrower")] = "Valuables/04 Big/Valuable Arctic Flamethrower",
            [("audio", "PhysAudio - Flesh Medium")] = "Valuables/03 Medium/Valuable Manor Clown",
            [("audio", "PhysAudio - Flesh Small")] = "Valuables/01 Tiny/Valuable Museum Cool brain",
            [("audio", "PhysAudio - Gem Burger")] = "Valuables/02 Small/Valuable Desert Gold Bar",
            [("audio", "PhysAudio - Glass Big")] = "Valuables/07 Very Tall/Valuable Desert Zero Grav crystal",
            [("audio", "PhysAudio - Glass Liquid Big")] = "Valuables/04 Big/Valuable Wizard Master Potion",
            [("audio", "PhysAudio - Glass Liquid Medium")] = "Valuables/01 Tiny/Valuable Wizard Glowing Jar",
            [("audio", "PhysAudio - Glass Medium")] = "Valuables/03 Medium/Valuable Manor Ship in a bottle",
            [("audio", "PhysAudio - Glass Small")] = "Valuables/01 Tiny/Valuable Arctic Uranium Petri Dish",
            [("audio", "PhysAudio - Gnome")] = "Valuables/04 Big/Valuable Manor Scream Doll",
            [("audio", "PhysAudio - Golden Swirl")] = "Valuables/03 Medium/Valuable Wizard Star Wand",
            [("audio", "PhysAudio - Gross")] = "Valuables/01 Tiny/Valuable Wizard Eye Ball",
            [("audio", "PhysAudio - Guitar")] = "Valuables/04 Big/Valuable Arctic Guitar",
            [("audio", "PhysAudio - Harp")] = "Valuables/06 Tall/Valuable Manor Harp",
            [("audio", "PhysAudio - Hay")] = "Valuables/03 Medium/Valuable Desert Fluffy Buddy",
            [("audio", "PhysAudio - Heavy Water")] = "Valuables/06 Tall/Valuable Arctic Heavy Water",
            [("audio", "PhysAudio - Ice Block")] = "Valuables/04 Big/Valuable Arctic Creature Leg",
            [("audio", "PhysAudio - Leather Medium")] = "Valuables/01 Tiny/Valuable Arctic Eraser",
            [("audio", "PhysAudio - Metal Hollow Big")] = "Valuables/03 Medium/Valuable Museum Gumball",
            [("audio", "PhysAudio - Metal Hollow Medium")] = "Valuables/03 Medium/Valuable Arctic Fan",
            [("audio", "PhysAudio - Metal Hollow Small")] = "Valuables/01 Tiny/Valuable Arctic Stapler",
            [("audio", "PhysAudio - Milk")] = "Valuables/06 Tall/Valuable Museum Milk",
            [("audio", "PhysAudio - Paper")] = "Valuables/03 Medium/Valuable Manor Map",
            [("audio", "PhysAudio - Piano")] = "Valuables/05 Wide/Valuable Manor Piano",
            [("audio", "PhysAudio - Pill bottle")] = "Valuables/01 Tiny/Valuable Arctic Pills",
            [("audio", "PhysAudio - Plastic Big")] = "Valuables/03 Medium/Valuable Desert Suitcase",
            [("audio", "PhysAudio - Plastic Medium")] = "Valuables/01 Tiny/Valuable Arctic Keycard",
            [("audio", "PhysAudio - Player")] = "Valuables/03 Medium/Valuable Museum Teeth Bot",
            [("audio", "PhysAudio - Rock Medium")] = "Valuables/02 Small/Valuable Wizard Pendant",
            [("audio", "PhysAudio - Spider Potion")] = "Valuables/04 Big/Valuable Wizard Spider Potion",
            [("audio", "PhysAudio - Unicorn Horn")] = "Valuables/04 Big/Valuable Wizard Unicorn Horn",
            [("audio", "PhysAudio - VHS")] = "Valuables/02 Small/Valuable Arctic VHS",
            [("audio", "PhysAudio - Wood Door")] = "Valuables/04 Big/Valuable Desert Golden Shovel",
            [("audio", "PhysAudio - Wood Hollow Big")] = "Valuables/05 Wide/Valuable Manor Animal Crate",
            [("audio", "PhysAudio - Wood Hollow Medium")] = "Valuables/01 Tiny/Valuable Museum Fish",
            [("audio", "PhysAudio - Wood Hollow Small")] = "Valuables/01 Tiny/Valuable Museum RubenDoll",
            [("durability", "Durability Default")] = "Valuables/01 Tiny/Valuable Arctic Phone",
            [("durability", "Durability Strong")] = "Valuables/01 Tiny/Valuable Arctic Eraser",
            [("durability", "Durability Strong+")] = "Valuables/01 Tiny/Valuable Arctic Keycard",
            [("durability", "Durability Weak")] = "Valuables/01 Tiny/Valuable Arctic Coffee Cup",
            [("durability", "Durability Weak+")] = "Valuables/01 Tiny/Valuable Museum GoldFish",
            [("durability", "Durability Weak++")] = "Valuables/01 Tiny/Valuable Museum GoldTooth",
            [("durability", "Durability Weak+++")] = "Valuables/03 Medium/Valuable Desert Mineral case",
            [("phys", "PhysAttribute Heavy")] = "Valuables/04 Big/Valuable Arctic Barrel",
            [("phys", "PhysAttribute Heavy+")] = "Valuables/04 Big/Valuable Arctic Creature Leg",
            [("phys", "PhysAttribute Heavy++")] = "Valuables/04 Big/Valuable Manor Vase Chunky",
            [("phys", "PhysAttribute Light")] = "Valuables/01 Tiny/Valuable Arctic Phone",
            [("phys", "PhysAttribute Light+")] = "Valuables/01 Tiny/Valuable Arctic Coffee Cup",
            [("phys", "PhysAttribute Light++")] = "Valuables/01 Tiny/Valuable Arctic Eraser",
            [("phys", "PhysAttribute Medium")] = "Valuables/01 Tiny/Valuable Desert Golden Coin",
            [("phys", "PhysAttribute Medium+")] = "Valuables/02 Small/Valuable Manor Instrument",
            [("phys", "PhysAttribute Medium++")] = "Valuables/02 Small/Valuable Arctic HDD",
            [("phys", "PhysAttribute Medium+++")] = "Valuables/02 Small/Valuable Desert Rocking Chair",
            [("phys", "PhysAttribute Medium++++")] = "Valuables/03 Medium/Valuable Wizard Eye of Orpigox",
            [("phys", "PhysAttribute Very Heavy")] = "Valuables/05 Wide/Valuable Museum Horse",
            [("value", "Value Cheap")] = "Valuables/01 Tiny/Valuable Arctic Eraser",
            [("value", "Value Cheap+")] = "Valuables/01 Tiny/Valuable Desert Lighter",
            [("value", "Value Cheap++")] = "Valuables/01 Tiny/Valuable Arctic Phone",
            [("value", "Value Expensive")] = "Valuables/05 Wide/Valuable Arctic Centrifuge",
            [("value", "Value Expensive+")] = "Valuables/05 Wide/Valuable Manor Piano",
            [("value", "Value Expensive++")] = "Valuables/05 Wide/Valuable Wizard Dragon Skull",
            [("value", "Value High")] = "Valuables/03 Medium/Valuable Arctic 3D Printer",
            [("value", "Value High+")] = "Valuables/04 Big/Valuable Arctic Barrel",
            [("value", "Value Medium")] = "Valuables/01 Tiny/Valuable Arctic Coffee Cup",
            [("value", "Value Medium+")] = "Valuables/02 Small/Valuable Manor Music Box",
            [("value", "Value Medium++")] = "Valuables/02 Small/Valuable Desert Rocking Chair",
            [("value", "Value Very Cheap")] = "Valuables/01 Tiny/Valuable Arctic Keycard"
        };
    }
}
