using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Due.Utils
{
    [ComVisible(true)]
    public interface Due_ICharactersProvider
    {
        IEnumerable<char> GetCharacters();
    }
}
