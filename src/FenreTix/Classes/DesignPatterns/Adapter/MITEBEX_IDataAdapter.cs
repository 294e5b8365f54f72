/*
 * Declares how object sequences and key/value collections become ADO.NET DataTables and DataSets;
 * each conversion has a form for plain items and a form for pairs, with separate Dictionary
 * overloads, and GetDataFields gives the PropertyInfo entries of a type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Adapter
{
    /// <summary>
    /// Turns object lists and key/value maps into DataTables and DataSets
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDataAdapter
    {
        PropertyInfo[] GetDataFields(Type type);

        DataSet GetDataSet<TKey, TValue>(IEnumerable<KeyValuePair<TKey, TValue>> items);

        DataSet GetDataSet<TKey, TValue>(Dictionary<TKey, TValue> items);

        DataSet GetDataSet<T>(IEnumerable<T> items);

        DataTable GetDataTable<TKey, TValue>(Dictionary<TKey, TValue> items);

        DataTable GetDataTable<T>(IEnumerable<T> items);
    }
}
