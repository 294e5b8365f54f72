/*
 * Event arguments that pass a code and an identity on to MITEBEX_ImpersonatedCodeEventArgs and add
 * a Found flag that the constructor sets once.
 */
namespace FenreTix.Classes.DataSource
{
    using FenreTix.Classes.Codes;
    using FenreTix.Classes.MetaData;
    using FenreTix.Classes.Security;

    [System.Runtime.InteropServices.ComVisible(true)]
    public sealed class MITEBEX_DataSourceExistenceCheckedEventArgs : MITEBEX_ImpersonatedCodeEventArgs
    {
        #region object model

        public bool Found
        {
            get;
            // The private setter lets handlers read Found but never change it after construction.
            private set;
        }

        public MITEBEX_DataSourceExistenceCheckedEventArgs(MITEBEX_ICode objectCode, MITEBEX_IIdentityProfile identity, bool found) : base(objectCode, identity)
        {
            Found = found;
        }

        #endregion object model
    }
}
