/*
 * Holds fixed lines for the dig bonus chat boxes: an entry and an exit line for each of four
 * characters, plus three entry barks for HAL. A "\n" splits a line across two rows.
 */
namespace EvvaRel.Games.CrystalPlanet
{
    public class CPDialogLines
    {
        /// <summary>
        /// Fields are static and not readonly, so any code can reassign a line while the game runs.
        /// </summary>
        public static string RubyEnter = "Scans indicate rich deposits on this world. Go dig boy!";
        public static string RubyExit = "Good boy, Hal! I have treats for you back at the ship.";
        public static string JasperEnter = "Remember your training cadet! Get Digging!";
        public static string JasperExit = "Mission Complete, Cadet! Return to the air lock for decontamination.";
        public static string AmethystEnter = "Oh, Poodle!\nDon't Forget your helmet on this dig!";
        public static string AmethystExit = "Great Work, Muffin! You better come back to the ship for some cocoa.";
        public static string FlintEnter = "Hal...\nDig me some gems to upgrade the quantum rocket core!";
        public static string FlintExit = "Hal, I forgot to tighten the gasket bolt on your air tank. You better come back.";
        public static string HalEnter01 = "WOOF! WOOF!";
        public static string HalEnter02 = "Bark! Bark!";
        public static string HalEnter03 = "Awoooo!";
    }
}
