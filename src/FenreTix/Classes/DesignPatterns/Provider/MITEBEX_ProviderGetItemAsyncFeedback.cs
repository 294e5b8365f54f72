using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// Receives the item loaded by <see cref="MITEBEX_Provider.GetItemAsync"/>, or the error that stopped it
    /// </summary>
    [ComVisible(true)]
    public delegate void MITEBEX_ProviderGetItemAsyncFeedback(object sender, MITEBEX_IItemHandler item, Exception error);
}
