/*
 * Error descriptor that can also carry a database script file. Every constructor forwards to the
 * matching Due_ErrorDescriptor constructor, and only the last one also records the file and its
 * bytes.
 */
using System;
using System.IO;

using log4net;

using Due.Utils;

namespace Due.ApplicationInstaller.Utils {
	public sealed class Due_AI_SimulateDatabaseUpdateErrorDescriptor : Due_ErrorDescriptor {
		#region Properties

		/// <summary>
		/// Set only by the constructor that takes a file; after any other constructor it stays
		/// null, and so does ScriptContent.
		/// </summary>
		public FileInfo ScriptFile { get; private set; }

		public byte[] ScriptContent { get; private set; }

		#endregion

		#region Constructors

		public Due_AI_SimulateDatabaseUpdateErrorDescriptor() { }

		public Due_AI_SimulateDatabaseUpdateErrorDescriptor(Exception exc) : base(exc) { }

		public Due_AI_SimulateDatabaseUpdateErrorDescriptor(string title, Exception exc) : base(title, exc) { }

		public Due_AI_SimulateDatabaseUpdateErrorDescriptor(string title, string message, Exception exc) : base(title, message, exc) { }

		public Due_AI_SimulateDatabaseUpdateErrorDescriptor(string title, string message, string extendedMessage, Exception exc) : base(title, message, extendedMessage, exc) { }

		public Due_AI_SimulateDatabaseUpdateErrorDescriptor(string title, string message, string extendedMessage, Exception exc, ILog log) : base(title, message, extendedMessage, exc, log) { }

		/// <summary>
		/// The whole file is read at construction, so ScriptContent is a snapshot taken at that
		/// moment. A null scriptFile throws NullReferenceException, and an IO exception from
		/// File.ReadAllBytes, such as a missing file, escapes this constructor.
		/// </summary>
		public Due_AI_SimulateDatabaseUpdateErrorDescriptor(string title, string message, string extendedMessage, Exception exc, ILog log, FileInfo scriptFile) : base(title, message, extendedMessage, exc, log) {
			ScriptFile = scriptFile;
			ScriptContent = File.ReadAllBytes(scriptFile.FullName);
		}

		#endregion
	}
}
