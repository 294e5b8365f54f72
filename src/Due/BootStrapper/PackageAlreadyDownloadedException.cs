/*
 * Exception that carries the path and creation date of a package that is already present; the
 * download steps catch it and treat the download as done.
 */
using System;

namespace Due.BootStrapper
{
    public class PackageAlreadyDownloadedException: ApplicationException
    {
        public string PackagePath
        {
            // Settable only by the constructor or a subclass.
            get; protected set;
        }

        public DateTime PackageCreationDate
        {
            get;  protected set;
        }
        
        public PackageAlreadyDownloadedException(
            string packagePath,
            DateTime creationDate
            )
        {
            this.PackagePath = packagePath;
            this.PackageCreationDate = creationDate;
        }
    }
}
