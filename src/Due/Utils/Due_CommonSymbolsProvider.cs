#region using

using System.Collections.Generic;
using System.Runtime.InteropServices;

#endregion

namespace Due.Utils
{
    /// <summary>
    /// Provider di simboli comuni (/*-+ )... potremmo aggiungere nuovi provider se volessimo
    /// i caratteri ascii standard e/o estesi, o come in questo caso simboli differenti
    /// </summary>
    [ComVisible(true)] 
    public class Due_CommonSymbolsProvider : Due_ICharactersProvider
    {
        /// <summary>
        /// Ritorna un insieme di caratteri comuni
        /// </summary>
        /// <returns></returns>
        public IEnumerable<char> GetCharacters()
        {
            // Backslash and double quote are escaped in the literal. Characters come back in this
            // order, and the repeated '-' is returned twice.
            string commonSymbols = "/*-+-_.:,;!\"£$%&\\()=?^'|<>[]{}~@#°§";

            return commonSymbols.ToCharArray();
        }
    }
}
