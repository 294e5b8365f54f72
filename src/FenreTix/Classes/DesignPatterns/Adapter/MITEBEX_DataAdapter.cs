using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Data;

using FenreTix.Classes.Reflection;
using FenreTix.Classes.Utils;
using FenreTix.Classes.MetaData;

namespace FenreTix.Classes.DesignPatterns.Adapter
{
    /// <summary>
    /// Adapter that turns object lists and key/value maps into DataTables and DataSets. For complex
    /// types, only properties marked with MITEBEX_DataInterfaceField become columns.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_DataAdapter : MITEBEX_IDataAdapter
    {
        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public MITEBEX_DataAdapter()
        { }

        /// <summary>
        /// Gets all <see cref="System.Reflection.PropertyInfo"/>s of type T  decorated with <see cref="FenreTix.Classes.MetaData.MITEBEX_DataInterfaceField"/> attribute
        /// </summary>
        /// <param name="type">The type of the object whose properties must be retrieved</param>
        /// <returns>An array of <see cref="PropertyInfo"/></returns>
        public PropertyInfo[] GetDataFields(
            Type type)
        {
            List<PropertyInfo> propList = new List<PropertyInfo>();
            PropertyInfo[] props = MITEBEX_UtilsReflection.GetProperties(type);

            // The attribute lookup passes inherit = true, so a marker on an inherited property
            // declaration also counts. Columns follow the order in which
            // MITEBEX_UtilsReflection.GetProperties returns the properties.
            foreach (PropertyInfo pi in props)
            {
                // Return all properties decorated with MITEBEX_DataInterfaceField
                object[] attributes = pi.GetCustomAttributes(typeof(MITEBEX_DataInterfaceField), true);
                if (attributes != null && attributes.Length > 0)
                {
                    propList.Add(pi);
                }
            }
            return propList.ToArray();
        }
        /// <summary>
        /// Gets the <see cref="System.Data.DataSet"/> representation of a given <see cref="IEnumerable&lt;T>"/> of <see cref="KeyValuePair&lt;TKey,TValue>"/> items
        /// </summary>
        /// <typeparam name="TKey">The type of the keys in the enumerable</typeparam>
        /// <typeparam name="TValue">The type of the values in the enumerable</typeparam>
        /// <param name="items">The enumerable of items inside the dataset</param>
        /// <returns>A dataset</returns>
        public DataSet GetDataSet<TKey, TValue>(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            try
            {
                // Copying into a Dictionary makes a duplicate key or a null key throw. That error
                // surfaces wrapped as error 551, as does a null items argument.
                Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
                foreach (KeyValuePair<TKey, TValue> item in items)
                {
                    dictionary.Add(item.Key, item.Value);
                }
                return GetDataSet(dictionary);
            }
            catch (Exception ex)
            {
                throw new MITEBEX_Exception(551, "Unable to retrieve a dataset for the requested dictionary", ex);
            }
        }
        /// <summary>
        /// Gets the <see cref="System.Data.DataSet"/> representation of a given <see cref="Dictionary&lt;TKey,TValue>"/>
        /// </summary>
        /// <typeparam name="TKey">The type of the keys in the dictionary</typeparam>
        /// <typeparam name="TValue">The type of the values in the dictionary</typeparam>
        /// <param name="items">The dictionary to read</param>
        /// <returns>A dataset</returns>
        public DataSet GetDataSet<TKey, TValue>(Dictionary<TKey, TValue> items)
        {
            try
            {
                DataSet ds = new DataSet("DS");
                DataTable mergeTable = GetDataTable(items);

                ds.Tables.Add(mergeTable);
                return ds;
            }
            catch (Exception ex)
            {
                throw new MITEBEX_Exception(552, "Unable to retrieve a dataset for the requested dictionary", ex);
            }
        }

        /// <summary>
        /// Gets the <see cref="System.Data.DataTable"/> representation of a given <see cref="Dictionary&lt;TKey,TValue>"/>
        /// </summary>
        /// <typeparam name="TKey">The type of the keys in the dictionary</typeparam>
        /// <typeparam name="TValue">The type of the values in the dictionary</typeparam>
        /// <param name="items">The dictionary to analyze</param>
        /// <returns>An instance of <see cref="DataTable"/></returns>
        public DataTable GetDataTable<TKey, TValue>(Dictionary<TKey, TValue> items)
        {
            // For a single dictionary, Keys and Values enumerate in matching order. So row i of
            // keyTable and row i of valueTable come from the same pair, and the merge below relies
            // on that index alignment.
            DataTable keyTable = GetDataTable(items.Keys);
            DataTable valueTable = GetDataTable(items.Values);
            DataTable mergeTable = new DataTable("MergeDT");

            // String-to-string maps get fixed "key" and "value" columns. Prefixed names would
            // collide here: both sides would be named "String_DT_String", and the second Add would
            // throw.
            if (typeof(TKey) == typeof(string) && typeof(TValue) == typeof(string))
            {
                mergeTable.Columns.Add("key", typeof(string));
                mergeTable.Columns.Add("value", typeof(string));
            }
            else
            {
                /* Copy the keys table columns */
                foreach (DataColumn col in keyTable.Columns)
                {
                    // Names are prefixed with the source table name. For example, an int key
                    // column becomes "Int32_DT_Int32".
                    mergeTable.Columns.Add(GetFullColumnName(keyTable, col), col.DataType);
                }

                /* Copy the values table columns */
                foreach (DataColumn col in valueTable.Columns)
                {
                    // Values of the key type would take the key columns' names, so their names
                    // get a "Value_" prefix, e.g. "Value_Int32_DT_Int32".
                    string columnName = GetFullColumnName(valueTable, col);
                    mergeTable.Columns.Add(typeof(TKey) == typeof(TValue) ? "Value_" + columnName : columnName, col.DataType);
                }
            }

            /* For each row in keyTable, create a row in the merge table */
            int rowsCount = keyTable.Rows.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                DataRow newRow = mergeTable.NewRow();

                // Key columns fill positions 0 to n-1 and value columns start at n. This matches
                // the order in which the columns were added above.
                for (int j = 0; j < keyTable.Columns.Count; j++)
                {
                    newRow[j] = keyTable.Rows[i][j];
                }
                for (int k = 0; k < valueTable.Columns.Count; k++)
                {
                    newRow[k + keyTable.Columns.Count] = valueTable.Rows[i][k];
                }

                mergeTable.Rows.Add(newRow);
            }

            return mergeTable;
        }


        /// <summary>
        /// Gets the full column name of the given column, in the given table
        /// </summary>
        /// <param name="dataTable">The <see cref="DataTable"/> owning the given <paramref name="column"/></param>
        /// <param name="column">The column needed</param>
        /// <returns>A string containing the table name, followed by an underscore and the column name</returns>
        private static string GetFullColumnName(DataTable dataTable, DataColumn column)
        {
            // For example, table "Int32_DT" and column "Int32" give "Int32_DT_Int32".
            return dataTable.TableName + "_" + column.ColumnName;
        }



        /// <summary>
        /// Gets the <see cref="System.Data.DataSet"/> representation of a given <see cref="IEnumerable&lt;T>"/>
        /// </summary>
        /// <typeparam name="T">The type of the objects in the enumerable</typeparam>
        /// <param name="items">The enumerable of items inside the dataset</param>
        /// <returns>A dataset</returns>
        public DataSet GetDataSet<T>(IEnumerable<T> items)
        {
            try
            {
                Type t = typeof(T);
                DataSet ds = new DataSet(t.Name + "_DS");
                DataTable dt = GetDataTable<T>(items);

                ds.Tables.Add(dt);
                return ds;
            }
            catch (Exception ex)
            {
                throw new MITEBEX_Exception(553, "Unable to retrieve a dataset for the requested items", ex);
            }
        }

        /// <summary>
        /// Gets the <see cref="System.Data.DataTable"/> representation of a given <see cref="IEnumerable&lt;T>"/>
        /// </summary>
        /// <typeparam name="T">The type of the objects to analyze</typeparam>
        /// <param name="items">The items in the table</param>
        /// <returns>A datatable</returns>
        public DataTable GetDataTable<T>(IEnumerable<T> items)
        {
            Type t = typeof(T);
            string tableName = GetDataTableName(t);
            DataTable table = new DataTable(tableName);
            // Enums, strings and the listed primitives get one column holding the item itself. Any
            // other type is mapped property by property.
            if (t.IsEnum || t == typeof(string) || t == typeof(int) || t == typeof(long) || t == typeof(float) || t == typeof(double) || t == typeof(bool))
            {
                FillDataTable_SimpleType<T>(items, t, table);
            }
            else
            {
                FillDataTable_ComplexType(items, t, table);
            }

            return table;
        }

        /// <summary>
        /// Fills the given <paramref name="table"/> with <typeparamref name="T"/> items data
        /// </summary>
        /// <typeparam name="T">The type of the items to fill the table with</typeparam>
        /// <param name="items">The items to be listed in the <paramref name="table"/></param>
        /// <param name="currentType">The <see cref="Type"/> of <typeparamref name="T"/></param>
        /// <param name="table">The table to be filled</param>
        private static void FillDataTable_SimpleType<T>(
            IEnumerable<T> items,
            Type currentType,
            DataTable table)
        {
            // The column is named after the type, for example "Int32" for int. It is typed to that
            // type, so DataTable converts or rejects each value.
            table.Columns.Add(currentType.Name, currentType);

            foreach (T item in items)
            {
                DataRow row = table.NewRow();
                row[0] = item;
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Fills the given <paramref name="table"/> with <typeparamref name="T"/> items data
        /// </summary>
        /// <typeparam name="T">The type of the items to fill the table with</typeparam>
        /// <param name="items">The items to be listed in the <paramref name="table"/></param>
        /// <param name="currentType">The <see cref="Type"/> of <typeparamref name="T"/></param>
        /// <param name="table">The table to be filled</param>
        private void FillDataTable_ComplexType<T>(
            IEnumerable<T> items,
            Type currentType,
            DataTable table)
        {
            PropertyInfo[] props = GetDataFields(currentType);

            foreach (PropertyInfo pi in props)
            {
                // Skips names already present, so a repeated property name does not make
                // Columns.Add throw.
                if (!table.Columns.Contains(pi.Name))
                {
                    // DataColumn takes no Nullable<T>, so a nullable property gives a column of
                    // its value type, and its null values are stored as DBNull.
                    DataColumn column = table.Columns.Add(pi.Name, Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType);

                    object[] attributes = pi.GetCustomAttributes(typeof(MITEBEX_DataInterfaceField), true);
                    if (attributes != null && attributes.Length > 0)
                    {
                        /* Mark the column as read only if the field is decorated with Direction = Output */
                        foreach (object attribute in attributes)
                        {
                            // Only the first matching attribute decides. Direction Output makes
                            // the column ReadOnly, and any other direction leaves it writable.
                            if (attribute.GetType().FullName == typeof(MITEBEX_DataInterfaceField).FullName)
                            {
                                MITEBEX_DataInterfaceField dataInterfaceAtt = (MITEBEX_DataInterfaceField)attribute;
                                if (dataInterfaceAtt.Direction != MITEBEX_Direction.Output)
                                    break;

                                column.ReadOnly = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Checked once per type rather than per item. Every item is then cast to
            // MITEBEX_IHasExtendedProperties.
            bool hasExtendedProperties = MITEBEX_UtilsReflection.IsTypeDerivedFromType(currentType, typeof(MITEBEX_IHasExtendedProperties));
            foreach (T item in items)
            {
                DataRow newRow = table.NewRow();

                foreach (PropertyInfo pi in props)
                {
                    newRow[pi.Name] = pi.GetValue(item, null) ?? DBNull.Value;
                }

                if (hasExtendedProperties)
                {
                    MITEBEX_IHasExtendedProperties extendedProps = (MITEBEX_IHasExtendedProperties)item;
                    foreach (KeyValuePair<string, string> keyValue in extendedProps.ExtendedProperties)
                    {
                        // Extended keys become string columns, added the first time they appear.
                        // Dots and underscores are stripped, so "Setup.Install_Dir" becomes
                        // "ExtendedPropertySetupInstallDir". Keys differing only by those
                        // characters share one column, and the later value wins. Rows added before
                        // a column existed hold DBNull in it.
                        string columnName = "ExtendedProperty" + keyValue.Key.Replace(".", string.Empty).Replace("_", string.Empty);
                        if (!table.Columns.Contains(columnName))
                        {
                            table.Columns.Add(columnName, typeof(string));
                        }

                        newRow[columnName] = keyValue.Value;
                    }
                }
                table.Rows.Add(newRow);
            }

        }

        /// <summary>
        /// Gets the name of the <see cref="DataTable"/> representing the given <paramref name="currentType"/>
        /// </summary>
        /// <param name="currentType">The type of the objects listed in the table</param>
        /// <returns>A string</returns>
        private static string GetDataTableName(Type currentType)
        {
            // For example, "Int32_DT".
            return currentType.Name + "_DT";
        }
    }
}
