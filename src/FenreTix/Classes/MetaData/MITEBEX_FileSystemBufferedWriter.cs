/*
 * Buffers XML-serializable items in memory and writes each batch to a file whose path the subclass
 * chooses through GetFileName. The inherited Add calls Flush once the buffer reaches MaxSize. The
 * Flush override here creates the destination folder, opens a fresh file stream and hands it to
 * the base as Writer. The base then writes the items, closes the writer and empties the buffer.
 * CleanUp separately deletes the files in TargetFolder that match a pattern.
 */
using System;
using System.IO;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// Classe astratta che implementa i metodi di MITEBEX_XmlSerializableBufferedWriter per scrivere sul file system.
    /// </summary>
    /// <typeparam name="T">Tipo di elemento del buffer</typeparam>
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class MITEBEX_FileSystemBufferedWriter<T> : MITEBEX_XmlSerializableBufferedWriter<T> 
        where T: MITEBEX_IXmlSerializableDeserializable
    {

        #region Membri di istanza

        private string _fileNameFormat = "{0}";
        private DirectoryInfo _targetFolder = null;

        #endregion

        #region Costruttori

        public MITEBEX_FileSystemBufferedWriter(DirectoryInfo targetFolder, string fileNameFormat) {
            if (targetFolder == null) {
                // A null folder is rejected here because CleanUp dereferences TargetFolder to list
                // its files.
                throw new MITEBEX_ArgumentNullException(556L, "targetFolder", "Cannot create a buffer with a null target folder");
            }

            _targetFolder = targetFolder;

            if (System.Diagnostics.Debugger.IsAttached) {
                System.Console.WriteLine(GetType().Name + ": _targetFolder=" + _targetFolder);
            }
            
            _fileNameFormat = MITEBEX_Utils.SafeCastToString(fileNameFormat, "{0}");
        }

        #endregion

        /// <summary>
        /// Supplies the full destination path that Flush opens and ToString shows. A relative path
        /// resolves against the process working directory when FileInfo is built.
        /// </summary>
        protected abstract string GetFileName();

        #region Proprietà

        public string FileNameFormat {
            get {
                return _fileNameFormat;
            }
            set {
                // The format must contain the literal token: "items_{0}.xml" passes, while
                // "items.xml" or null throws.
                if (value == null || value.IndexOf("{0}") == -1) {
                    throw new MITEBEX_ArgumentException(557L, "The file name format must contains the explicit String.Format token '{0}'", "value");
                }

                _fileNameFormat = value;
            }
        }

        public DirectoryInfo TargetFolder {
            get {
                return _targetFolder;
            }
            set {
                if (value == null) {
                    throw new MITEBEX_ArgumentNullException(558L, "value", "Cannot set an invalid target folder");
                }

                _targetFolder = value;
            }
        }

        public int Count {
            get { return this.Items.Count; }
        }

        #endregion


        #region Metodi Pubblici

        public override void Flush() {
            string destinationFile = GetFileName();
            FileInfo fi = new FileInfo(destinationFile);

            if(!fi.Directory.Exists){
                fi.Directory.Create();
            }

            // Create truncates an existing file, so no old bytes remain after shorter content.
            FileStream fs = new FileStream(fi.FullName, FileMode.Create);
            // A new writer is needed on every flush because the base Flush closes the previous
            // one, and closing a StreamWriter also closes this FileStream.
            this.Writer = new StreamWriter(fs);

            base.Flush();
        }
        /// <summary>
        /// Rimuove tutti i file che soddisfano l'argomento fornito
        /// </summary>
        public  bool CleanUp(string itemsFilesFilter) {
            try {
                bool retVal = true;
                // The filter is a Directory.GetFiles search pattern such as "*.xml", applied only
                // to the top level of TargetFolder.
                string[] itemsFiles = Directory.GetFiles(this.TargetFolder.FullName, itemsFilesFilter);
                foreach (string currentFile in itemsFiles) {
                    try {
                        // Skips files removed between listing and deletion. A failed delete is
                        // logged and makes the result false, but the loop goes on with the
                        // remaining files.
                        if (File.Exists(currentFile)) {
                            File.Delete(currentFile);
                        }
                    }
                    catch (Exception excCleanup) {
                        Console.WriteLine(this.GetType().Name + ".CleanUp (1): " + excCleanup);
                        retVal = false;
                    }
                }

                return retVal;

            }
            catch (Exception exc) {
                Console.WriteLine(this.GetType().Name + ".CleanUp (2): " + exc);
                return false;
            }
        }

        public override string ToString() {
            // Calls GetFileName, so the subclass implementation must work at any time and not only
            // during Flush.
            return this.GetType().FullName + ": TargetFolder=" + this.TargetFolder + "; Target file=" + this.GetFileName();
        }
        #endregion

    }
}
