/*
 * Plain settable record pairing a table name with two numeric values.
 */
namespace Due.ApplicationInstaller {
    public class OutOfSpaceTable {

        public string TableName { get; set; }
        public double ActualDataValue { get; set; }
        public double MaxDataValue { get; set; }
    }  
}
