/*
 * Declares a lookup that returns the data of a username as a DataSet.
 */
using System.Runtime.InteropServices;
using System.Data;
namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IFindAsDataSetByUsername
    {
        DataSet FindAsDataSet(string username);
    }
}
