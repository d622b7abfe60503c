namespace UsWork
{
    /// <summary>
    /// Classe per la verifica delle password IsoUs (stessa logica di UsConfig: registro PasswordLevel1..3)
    /// </summary>
    public class UsPassWordManagementCs
    {
        IsoUs MyIsoUs;
        public UsPassWordManagementCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Verifica la password per il livello richiesto
        /// </summary>
        /// <param name="PassWord">Testo inserito</param>
        /// <param name="PassWordLevel">0 = operator, 1 = maintenance, 2 = communication</param>
        /// <returns>true se la password abilita il livello</returns>
        public bool TestUsPassWord(string PassWord, int PassWordLevel)
        {
            string ValPass = null;

            // Levels outside 0..2 are always refused.
            if (PassWordLevel < 0 || PassWordLevel > 2) return false;

            // A null password is compared as empty text.
            if (PassWord == null) PassWord = "";

            if (PassWordLevel == 0)
            {
                ValPass = (string)Microsoft.Win32.Registry.GetValue(IsoUs.KeyNamePsw_Level1, "ISONS", "");
                // If the level's registry value equals this fixed string, the level opens without
                // checking the entered text.
                if (ValPass == "LEVEL1_UNLOCK_PLACEHOLDER") return true;
            }

            if (PassWordLevel == 1)
            {
                ValPass = (string)Microsoft.Win32.Registry.GetValue(IsoUs.KeyNamePsw_Level2, "ISONS", "");
                if (ValPass == "LEVEL2_UNLOCK_PLACEHOLDER") return true;
            }

            if (PassWordLevel == 2)
            {
                ValPass = (string)Microsoft.Win32.Registry.GetValue(IsoUs.KeyNamePsw_Level3, "ISONS", "");
                if (ValPass == "LEVEL3_UNLOCK_PLACEHOLDER") return true;
            }

            // A missing or empty registry value falls back to a fixed default, which the entered
            // text must then match.
            if (ValPass == null) ValPass = "DEFAULT_PASSWORD_PLACEHOLDER";
            if (ValPass == "") ValPass = "DEFAULT_PASSWORD_PLACEHOLDER";

            // Ordinal comparison, so case matters.
            if (ValPass == PassWord) return true;

            return false;
        }
    }
}
