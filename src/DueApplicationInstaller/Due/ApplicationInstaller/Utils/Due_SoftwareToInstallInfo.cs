/*
 * Holds the product chosen for installation: its id, name, version and whether a demo is wanted.
 * Unset properties keep their defaults: 0, null or false.
 */
using System;

namespace DueApplicationInstaller.Due.ApplicationInstaller.Utils
{
    public class Due_SoftwareToInstallInfo
    {
        public int ProductId
        {
            get;
            set;
        }

        public string ProductName
        {
            get;
            set;
        }

        public string ProductVersion
        {
            get;
            set;
        }

        public Boolean Demo
        {
            get;
            set;
        }


        public Due_SoftwareToInstallInfo()
        {
        }
    }
}
