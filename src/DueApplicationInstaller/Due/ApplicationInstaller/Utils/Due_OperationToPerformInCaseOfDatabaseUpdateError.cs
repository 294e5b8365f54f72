/*
 * Holds three flags choosing how to react when a database update fails.
 */
namespace DueApplicationInstaller.Due.ApplicationInstaller.Utils
{
    public class Due_OperationToPerformInCaseOfDatabaseUpdateError
    {
        public bool RetryUpdate;
        public bool CloseTheSoftware;
        public bool UseTheSoftwareAnyway;
    }
}
