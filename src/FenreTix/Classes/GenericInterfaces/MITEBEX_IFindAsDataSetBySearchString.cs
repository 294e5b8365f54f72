/*
 * Declares a text search that returns its matches as an ADO.NET DataSet, for an identity profile.
 */
using System.Runtime.InteropServices;
using System.Data;
namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IFindAsDataSetBySearchString
    {
        DataSet FindAsDataSetBySearchString(string searchString, FenreTix.Classes.Security.MITEBEX_IIdentityProfile identity);
    }
}
