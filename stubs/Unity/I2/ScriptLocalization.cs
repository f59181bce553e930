// Stand-in for I2.Loc.ScriptLocalization, the class I2 Localization generates from the project's terms:
// Get(term) and one property per term the scripts name (Ships/*, Mission, OpenGamesAlertTitle/Message).
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string Term) { return LocalizationManager.GetTranslation(Term); }

        public static string Mission { get { return Get("Mission"); } }
        public static string OpenGamesAlertTitle { get { return Get("OpenGamesAlertTitle"); } }
        public static string OpenGamesAlertMessage { get { return Get("OpenGamesAlertMessage"); } }

        public static class Ships
        {
            public static string Battle_Cruiser { get { return Get("Ships/Battle_Cruiser"); } }
            public static string Battle_Cruiser_Info { get { return Get("Ships/Battle_Cruiser_Info"); } }
            public static string Black_Hole { get { return Get("Ships/Black_Hole"); } }
            public static string Black_Hole_Info { get { return Get("Ships/Black_Hole_Info"); } }
            public static string Carrier { get { return Get("Ships/Carrier"); } }
            public static string Carrier_Info { get { return Get("Ships/Carrier_Info"); } }
            public static string Command_Ship { get { return Get("Ships/Command_Ship"); } }
            public static string Command_Ship_Info { get { return Get("Ships/Command_Ship_Info"); } }
            public static string Doomstar { get { return Get("Ships/Doomstar"); } }
            public static string Doomstar_Info { get { return Get("Ships/Doomstar_Info"); } }
            public static string Dreadnought { get { return Get("Ships/Dreadnought"); } }
            public static string Dreadnought_Info { get { return Get("Ships/Dreadnought_Info"); } }
            public static string Heavy_Fighters { get { return Get("Ships/Heavy_Fighters"); } }
            public static string Heavy_Fighters_Info { get { return Get("Ships/Heavy_Fighters_Info"); } }
            public static string Light_Fighters { get { return Get("Ships/Light_Fighters"); } }
            public static string Light_Fighter_Info { get { return Get("Ships/Light_Fighter_Info"); } }
            public static string Long_Lance { get { return Get("Ships/Long_Lance"); } }
            public static string Long_Lance_Info { get { return Get("Ships/Long_Lance_Info"); } }
            public static string Minefield { get { return Get("Ships/Minefield"); } }
            public static string Minefield_Info { get { return Get("Ships/Minefield_Info"); } }
            public static string Mobile_Minefield { get { return Get("Ships/Mobile_Minefield"); } }
            public static string Mobile_Minefield_Info { get { return Get("Ships/Mobile_Minefield_Info"); } }
            public static string Negasphere { get { return Get("Ships/Negasphere"); } }
            public static string Negasphere_Info { get { return Get("Ships/Negasphere_Info"); } }
            public static string Planet { get { return Get("Ships/Planet"); } }
            public static string Planet_Info { get { return Get("Ships/Planet_Info"); } }
            public static string Quantum_Ship { get { return Get("Ships/Quantum_Ship"); } }
            public static string Quantum_Ship_Info { get { return Get("Ships/Quantum_Ship_Info"); } }
            public static string Searcher { get { return Get("Ships/Searcher"); } }
            public static string Searcher_Info { get { return Get("Ships/Searcher_Info"); } }
            public static string Transport_Ship { get { return Get("Ships/Transport_Ship"); } }
            public static string Transport_Ship_Info { get { return Get("Ships/Transport_Ship_Info"); } }
            public static string Wormhole_Ship { get { return Get("Ships/Wormhole_Ship"); } }
        }
    }
}
