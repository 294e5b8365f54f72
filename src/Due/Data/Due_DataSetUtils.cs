/*
 * Fills the tables of a typed DataSet by finding their table adapter classes through reflection,
 * and converts DbDataReader results into plain DataTable and DataSet objects. FillAllTables scans
 * the DataSet's assembly for adapter types. For each one, GetDataTable derives the table name and
 * fetches that table from the DataSet, GetFillMethod finds a Fill taking that exact table type,
 * and Fill invokes it. The reader converters need no typed DataSet: they build columns from the
 * reader's own metadata and copy values row by row.
 */
namespace Due.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Reflection;
    using System.Security.Policy;
    using log4net;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public static class Due_DataSetUtils
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof (Due_DataSetUtils));

        #region Costants

        /// <summary>
        /// Suffix that marks an adapter type; its length is cut off the adapter name to get the
        /// table name, and dataTableTail is added back to find the nested table type.
        /// </summary>
        private const string taTail = "TableAdapter";
        private const string dataTableTail = "DataTable";

        #endregion

        #region Fill All Data Tables

        /// <summary>
        /// Returns one pair per adapter used, holding the newly created adapter and the table it
        /// filled, in the order GetTypes yields the types. The namespace must match exactly, so a
        /// typo gives an empty list rather than an error; any failure resolving or filling one
        /// table stops the whole call.
        /// </summary>
        public static List<KeyValuePair<Component, DataTable>> FillAllTables(DataSet dataSet, string tableAdaptersNamespace)
        {
            List<KeyValuePair<Component, DataTable>> result = new List<KeyValuePair<Component, DataTable>>();

            // I need the assembly where the data set lives in order to get the data tables and to find their table adapters
            var dataSetNamespace = dataSet.GetType().Namespace;
            if (_logger.IsDebugEnabled)
                _logger.DebugFormat("dataSetNamespace={0}", dataSetNamespace);

            var dataSetAssembly = dataSet.GetType().Assembly;
            if (_logger.IsDebugEnabled)
                _logger.DebugFormat("dataSetAssembly = {0}", dataSetAssembly.FullName);

            // Walk about all the data set types
            Type[] types = dataSetAssembly.GetTypes();
            if (_logger.IsDebugEnabled)
                _logger.DebugFormat("Found {0} types", types.Length);

            foreach (var t in types)
            {
                // If the type is a TableAdapter..
                if (t.Namespace == tableAdaptersNamespace && t.Name.EndsWith(taTail))
                {
                    // The cast below and the result pairs both need the adapter to be a Component,
                    // so other matching types are passed over.
                    if (typeof (Component).IsAssignableFrom(t))
                    {
                        if (_logger.IsDebugEnabled)
                            _logger.DebugFormat("Filling using table adapter {0}", t.AssemblyQualifiedName);

                        // Get the data table
                        var dataTable = GetDataTable(dataSet, dataSetAssembly, t);

                        // Get the data table adapter
                        var dataTableAdapter = (Component) Activator.CreateInstance(t);
                        if (_logger.IsDebugEnabled)
                            _logger.DebugFormat("Created data table adapter {0}", dataTableAdapter);

                        // Resolve and invoke the fill method..
                        var dataTableType = dataTable.GetType();
                        MethodInfo fillMethod = GetFillMethod(t, dataTableType);
                        Fill(dataTable, dataTableAdapter, fillMethod);

                        // Collect all the data
                        result.Add(new KeyValuePair<Component, DataTable>(dataTableAdapter, dataTable));
                    }
                }
            }

            return result;
        }

        private static void Fill(DataTable dataTable, Component dataTableAdapter, MethodInfo dataTableAdapterFillMethod)
        {
            if (_logger.IsDebugEnabled)
                _logger.DebugFormat("Filling data table {0}...", dataTable.TableName);

            // Reflection wraps any exception thrown inside the adapter's Fill in a
            // TargetInvocationException, so the real error is in its InnerException.
            dataTableAdapterFillMethod.Invoke(dataTableAdapter, new object[] {dataTable});

            if (_logger.IsDebugEnabled)
                _logger.DebugFormat("Filled data table {0}", dataTable.TableName);
        }

        private static MethodInfo GetFillMethod(Type dataTableAdapterType, Type dataTableType)
        {
            // Matches only a public Fill whose single parameter is exactly the runtime table type;
            // overloads with more parameters are not considered.
            MethodInfo fillMethod = dataTableAdapterType.GetMethod("Fill", new Type[] { dataTableType });
            if (fillMethod == null)
            {
                var msg = string.Format("Cannot find a 'Fill' method inside {0}", dataTableType.FullName);
                if (_logger.IsErrorEnabled)
                    _logger.Error(msg);
                throw new InvalidOperationException(msg);
            }
            if (_logger.IsDebugEnabled)
                _logger.DebugFormat("Found fill method {0}", fillMethod.Name);
            return fillMethod;
        }

        private static DataTable GetDataTable(DataSet dataSet, Assembly dataSetAssembly, Type t)
        {
            // Find the data table name
            var tableNameLength = t.Name.Length - taTail.Length;
            // For an adapter named CustomersTableAdapter, length 21 minus 12 gives 9, so tableName
            // is Customers.
            var tableName = t.Name.Substring(0, tableNameLength);

            // Find the data table type
            var dataTypeName = dataSet.GetType().FullName + "+" + tableName + dataTableTail;
            // With throwOnError true, GetType throws TypeLoadException itself when the name is not
            // found; ignoreCase is false, so the case must match.
            var dataTableType = dataSetAssembly.GetType(dataTypeName, true, false);
            if (dataTableType == null)
            {
                var msg =
                    string.Format("Cannot find the data table type {0} inside {1}", dataTypeName,
                                  dataSetAssembly.FullName);
                if (_logger.IsErrorEnabled)
                    _logger.Error(msg);
                throw new InvalidOperationException(msg);
            }

            // Get the data table actual instance
            var dataTableProperty = dataSet.GetType().GetProperty(tableName, dataTableType);
            return (DataTable) dataTableProperty.GetValue(dataSet, null);
        }

        /// <summary>
        /// Builds a DataTable by enumerating the reader's current result set only, with columns
        /// taken from the first record's names and field types. A reader with no rows gives a table
        /// with no columns at all.
        /// </summary>
        public static DataTable ToDataTable(System.Data.Common.DbDataReader reader)
        {
            DataTable table = new DataTable();

            bool firstRead = true;
            // Enumerating a DbDataReader advances it and yields DbDataRecord items; any other item
            // type is skipped.
            foreach (var record in reader)
            {
                if (record is System.Data.Common.DbDataRecord)
                {
                    var dataRecord = record as System.Data.Common.DbDataRecord;

                    if (firstRead)
                    {
                        for (int i = 0; i < dataRecord.FieldCount; i++)
                        {
                            var fieldName = dataRecord.GetName(i);
                            var fieldType = dataRecord.GetFieldType(i);

                            // Columns.Add throws DuplicateNameException when two fields share a
                            // name, such as two Id columns from a join.
                            var column = new DataColumn(fieldName, fieldType);
                            table.Columns.Add(column);
                        }

                        firstRead = false;
                    }

                    var row = table.NewRow();
                    for (int i = 0; i < dataRecord.FieldCount; i++)
                    {
                        row[i] = dataRecord.GetValue(i);
                    }
                    table.Rows.Add(row);
                }
            }

            return table;
        }

        /// <summary>
        /// Reads every result set of the reader into its own table, in order, using the schema
        /// table for columns. The do-while processes the first result set before NextResult is
        /// asked for more.
        /// </summary>
        public static DataSet ToDataSet(System.Data.Common.DbDataReader reader)
        {
            DataSet result = new DataSet();
            do
            {
                // GetSchemaTable returns null for a result with no columns, such as an UPDATE,
                // which takes the else branch.
                DataTable schemaTable = reader.GetSchemaTable();
                DataTable dataTable = new DataTable();

                if (schemaTable != null)
                {
                    for (int i = 0; i < schemaTable.Rows.Count; i++)
                    {
                        DataRow dataRow = schemaTable.Rows[i];
                        string columnName = (string)dataRow["ColumnName"];
                        DataColumn column = new DataColumn(columnName, (Type)dataRow["DataType"]);
                        dataTable.Columns.Add(column);
                    }

                    // Tables are added without a name, so the collection gives them default names
                    // such as Table1 and Table2.
                    result.Tables.Add(dataTable);

                    while (reader.Read())
                    {
                        DataRow dataRow = dataTable.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            dataRow[i] = reader.GetValue(i);
                        }
                        dataTable.Rows.Add(dataRow);
                    }
                }
                else
                {
                    // A column built from a name alone is typed string, so a RecordsAffected of 3
                    // is stored as the text 3 in a single row.
                    DataColumn column = new DataColumn("RowsAffected");
                    dataTable.Columns.Add(column);
                    result.Tables.Add(dataTable);
                    DataRow dataRow = dataTable.NewRow();
                    dataRow[0] = reader.RecordsAffected;
                    dataTable.Rows.Add(dataRow);
                }
            }
            while (reader.NextResult());

            return result;
        }
        #endregion
    }
}
