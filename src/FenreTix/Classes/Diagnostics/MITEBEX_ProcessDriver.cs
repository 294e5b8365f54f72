#region usings

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Reflection;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Utils.Collections;
using FenreTix.Classes.Xml;
using log4net;

#endregion

namespace FenreTix.Classes.Diagnostics
{
    /// <summary>
    /// Exposed to COM as a whole, but the nine 64-bit memory counters below are marked
    /// ComVisible(false), so COM clients reach only the int variant of each of those counters.
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_ProcessDriver: MITEBEX_XmlSerializableDeserializable, MITEBEX_IResettable,MITEBEX_IHasName, MITEBEX_IHasName<string>, MITEBEX_IHasName_Get<string>, MITEBEX_IHasDescription, MITEBEX_IHasDescription<string>
    {
        #region serialization constant strings

        /// <summary>
        /// Element names for XML persistence. SerializeIntoXmlNode and FromXmlNode both use these
        /// constants, so the two sides stay matched; renaming one makes FromXmlNode look for a
        /// different element than documents written earlier contain.
        /// </summary>
        private const string nameTagName="name";
        private const string descriptionTagName="description";
        private const string argumentsTagName="arguments";
        private const string createNoWindowTagName="createNoWindow";
        private const string domainTagName="domain";
        private const string errorDialogTagName="errorDialog";
        private const string fileNameTagName="fileName";
        private const string loadUserProfileTagName="loadUserProfile";
        private const string redirectStandardErrorTagName="redirectStandardError";
        private const string redirectStandardInputTagName="redirectStandardInput";
        private const string redirectStandardOutputTagName="redirectStandardOutput";
        private const string standardErrorEncodingTagName="standardErrorEncoding";
        private const string standardOutputEncodingTagName="standardOutputEncoding";
        private const string userNameTagName="userName";
        private const string passwordTagName="password";
        private const string useShellExecuteTagName="useShellExecute";
        private const string verbTagName="verb";
        private const string windowStyleTagName="windowStyle";
        private const string workingDirectoryTagName="workingDirectory";

        /// <summary>
        /// Shared message for every runtime property's no-process exception; only the numeric code
        /// passed with it differs, so the code is what tells which property was read or written.
        /// </summary>
        private const string noCurrentProcessCreatedExceptionMessage = "Cannot invoke this property without a valid running process !";
        #endregion
        #region Enums

        /// <summary>
        /// Each member is a distinct bit, Arguments 1, CreateNoWindow 2, Domain 4 up to
        /// WorkingDirectory 65536, so any mix of start info settings fits in one int and
        /// CopyProcessProperties can test each bit on its own. A new member needs the next free
        /// shift, 1 &lt;&lt; 17, plus its own branch in CopyProcessProperties, otherwise that
        /// setting is never copied.
        /// </summary>
        [Flags]
        public enum ProcessCopyTemplate : int
        {
            Arguments               = 1,
            CreateNoWindow          = 1 << 1,
            Domain                  = 1 << 2,
            ErrorDialog             = 1 << 3,
            FileName                = 1 << 4,
            LoadUserProfile         = 1 << 5,
            RedirectStandardError   = 1 << 6,
            RedirectStandardInput   = 1 << 7,
            RedirectStandardOutput  = 1 << 8,
            StandardErrorEncoding   = 1 << 9,
            StandardOutputEncoding  = 1 << 10,
            UserName                = 1 << 11,
            Password                = 1 << 12,
            UseShellExecute         = 1 << 13,
            Verb                    = 1 << 14,
            WindowStyle             = 1 << 15,
            WorkingDirectory        = 1 << 16,
           
        }

        /// <summary>
        /// Chooses how Setup takes in a caller's ProcessStartInfo. ReplaceInnerReference keeps the
        /// caller's object itself, so later edits on either side are seen by both.
        /// CopyAllPropertiesToInnerReference copies the template settings into the fresh object
        /// Reset made, leaving the caller's object separate.
        /// </summary>
        public enum SetupBehaviour
        {
            ReplaceInnerReference,
            CopyAllPropertiesToInnerReference
        }
        #endregion

        #region Fields

        #region MITEBEX_IHasName & MITEBEX_IHasDescription implementation fields & constants



        /// <summary>
        /// Name and description start empty and Reset sets them back to empty; their setters pass
        /// input through SafeCastToString before storing it.
        /// </summary>
        private string _name=string.Empty;
        private string _description=string.Empty;
        #endregion

        /// <summary>
        /// Settings for the next Start. Reset replaces this object, and Setup with
        /// ReplaceInnerReference may make it the caller's own object; after that, FromXmlNode
        /// writes its loaded values into the caller's object.
        /// </summary>
        private ProcessStartInfo _pSInfo;
        /// <summary>
        /// Process from the last Start, or null before any Start, after Reset, or after a Start
        /// whose Process.Start call returned null. The runtime properties, CloseMainWindow, Kill
        /// and the Exited forwarding all read it.
        /// </summary>
        private Process _currentProcess;


        /// <summary>
        /// Union of all seventeen template bits, 1 through 1 &lt;&lt; 16, which is 131071 (2^17 -
        /// 1). Setup uses it for CopyAllPropertiesToInnerReference, so each setting the template
        /// names is copied.
        /// </summary>
        public static readonly ProcessCopyTemplate ProcessCopyTemplate_Full=  ProcessCopyTemplate.Arguments |
                                                                              ProcessCopyTemplate.CreateNoWindow |
                                                                              ProcessCopyTemplate.Domain |
                                                                              ProcessCopyTemplate.ErrorDialog |
                                                                              ProcessCopyTemplate.FileName |
                                                                              ProcessCopyTemplate.LoadUserProfile |
                                                                              ProcessCopyTemplate.RedirectStandardError |
                                                                              ProcessCopyTemplate.RedirectStandardInput |
                                                                              ProcessCopyTemplate.RedirectStandardOutput|
                                                                              ProcessCopyTemplate.StandardErrorEncoding |
                                                                              ProcessCopyTemplate.StandardOutputEncoding|
                                                                              ProcessCopyTemplate.UserName |
                                                                              ProcessCopyTemplate.Password |
                                                                              ProcessCopyTemplate.UseShellExecute |
                                                                              ProcessCopyTemplate.Verb |
                                                                              ProcessCopyTemplate.WindowStyle |
                                                                              ProcessCopyTemplate.WorkingDirectory;

        /// <summary>
        /// Arguments, Domain and FileName only: 1 + 4 + 16 = 21. A copy with this mask leaves the
        /// other fourteen settings at whatever the target start info already holds.
        /// </summary>
        public static readonly ProcessCopyTemplate ProcessCopyTemplate_Basic = ProcessCopyTemplate.Arguments |
                                                                               ProcessCopyTemplate.Domain |
                                                                               ProcessCopyTemplate.FileName;
        #endregion

        #region Initializer

        public MITEBEX_ProcessDriver()
        {
            // Fills every field, so a new driver already holds an empty name and description, a
            // fresh ProcessStartInfo and no process. Start can be called before any Setup, but
            // with no file name set Process.Start fails, and that failure is wrapped like any
            // other.
            Reset();
        }
        #endregion

        #region Methods
#region Setup overloads
        public void Setup(string name,string description, ProcessStartInfo p,SetupBehaviour behaviour,bool throwExceptionOnNullReference)
        {
            // Reset runs before validation, so the previous settings and the tracked process are
            // dropped even when p turns out to be null. With a null p the call either throws, when
            // throwExceptionOnNullReference is true, or returns quietly with the driver left
            // reset, its name and description empty.
            Reset();
            if(p==null)
            {
                if(throwExceptionOnNullReference)
                {
                    throw new MITEBEX_ArgumentNullException(827L, "p", "Cannot use a null ProcessStartInfo reference !. This exception was thrown because it was explicitly requested by the throwExceptionOnNullReference method argument");
                }
                    
                return;
            }
            // Name and description are set before the switch. A behaviour value outside the two
            // named members matches no case, so the driver keeps these texts together with the
            // blank start info from Reset.
            Name = name;
            SetDescription(description);
            switch(behaviour)
            {
                case SetupBehaviour.ReplaceInnerReference:
                    // Shares the caller's object: no copy is made, so the caller can still change
                    // what the next Start uses.
                    _pSInfo=p;
                    break;
                case SetupBehaviour.CopyAllPropertiesToInnerReference:
                    // The target is the new ProcessStartInfo from Reset, so settings the template
                    // does not name, such as EnvironmentVariables, stay at their defaults instead
                    // of following p.
                    CopyProcessProperties(p, ProcessCopyTemplate_Full);
                    break;
            }
        }

        /// <summary>
        /// File-name-only setup. Reset runs first, so a null or empty fN throws with the driver
        /// already reset; Arguments stays at the fresh start info's default.
        /// </summary>
        public void Setup(string name, string description,string fN)
        {
            Reset();
            if(string.IsNullOrEmpty(fN))
            {
                 throw new MITEBEX_ArgumentException(828L, "Can't use an empty file name !", "fN");
            }
            Name=name;
            SetDescription(description);
            _pSInfo.FileName=fN;
        }

        /// <summary>
        /// Same steps as the file-name overload, plus arguments. The order is Reset, then the fN
        /// check, then the assignments, so a bad fN leaves name, description and arguments blank.
        /// </summary>
        public void Setup(string name,string description, string fN,string args)
        {
            Reset();
            if (string.IsNullOrEmpty(fN))
            {
                throw new MITEBEX_ArgumentException(829L, "Can't use an empty file name !", "fN");
            }
            Name = name;
            SetDescription(description);
            _pSInfo.FileName = fN;
            // args goes through SafeCastToString before it becomes the Arguments string passed to
            // the launched program.
            _pSInfo.Arguments = Utils.MITEBEX_Utils.SafeCastToString(args);
        }

        /// <summary>
        /// Adds UseShellExecute. With true, Process.Start goes through the shell, which is the case
        /// in which it can return null; the redirected-stream settings take effect only when this
        /// is false.
        /// </summary>
        public void Setup(string name, string description,string fN, string args, bool useShellExecute)
        {
            Reset();
            if (string.IsNullOrEmpty(fN))
            {
                throw new MITEBEX_ArgumentException(830L, "Can't use an empty file name !", "fN");
            }
            Name = name;
            SetDescription(description);
            _pSInfo.FileName = fN;
            _pSInfo.Arguments = Utils.MITEBEX_Utils.SafeCastToString(args);
            // Set last, after FileName and Arguments, onto the start info Reset created at the top
            // of this overload.
            _pSInfo.UseShellExecute = useShellExecute;
        }
        #endregion

        /// <summary>
        /// Launches from the current start info and makes the result the tracked process. The
        /// returned Process is the same object the runtime properties read, so caller and driver
        /// see one process; to see fresh counter values, call Refresh on it.
        /// </summary>
        public Process Start()
        {
            try
            { 
                // Started into a local first: if Process.Start throws, control goes to the catch
                // before any field changes, so the previous process stays tracked and subscribed.
                Process started=Process.Start(_pSInfo);
                // The previous process no longer reports its exit as this driver's.
                if(_currentProcess!=null)
                {
                    _currentProcess.Exited -= _currentProcess_Exited;
                }
                // Process.Start returns null when the shell hands the item to a program that is
                // already running; the launch succeeded but there is no process to follow.
                _currentProcess=started;
                if(_currentProcess!=null)
                {
                    // Subscribing alone does not make Process raise Exited; that also needs
                    // EnableRaisingEvents true on this process, which Start leaves unchanged.
                    // Callers therefore set the driver's EnableRaisingEvents after each Start
                    // returns.
                    _currentProcess.Exited += _currentProcess_Exited;
                }
                return _currentProcess;
            }catch(Exception ex)
            {
                // Every failure, including argument and Win32 errors from Process.Start, becomes a
                // plain Exception with the original as InnerException; callers that need the
                // specific type must inspect InnerException.
                Exception wrapped = new Exception("An error occourred while launching the process with the current parameters. Look at the inner exception for more details", ex);
                // Logged before the rethrow, so the failure is recorded even when a caller catches
                // and discards it.
                _log.Error("Start", wrapped);
                   throw wrapped;
            }
        }

        /// <summary>
        /// Returns Process.CloseMainWindow's result: true when the close request was sent to the
        /// main window, and false when the process has no main window or it is disabled. The
        /// process may keep running after a true result; only Kill ends it outright.
        /// </summary>
        public bool CloseMainWindow()
        {
            try
            {
               // When no process has been started, CurrentProcess is null and the resulting
               // NullReferenceException is wrapped like any other failure, not reported with a
               // driver error code.
               return CurrentProcess.CloseMainWindow();
            }
            catch (Exception ex)
            {
                Exception wrapped = new Exception("An error occourred while closing the main window. Look at the inner exception for more details", ex);
                _log.Error("CloseMainWindow", wrapped);
                throw wrapped;
            }
        }

        /// <summary>
        /// Ends the tracked process through Process.Kill. A process that has already exited can
        /// make Process.Kill throw; that exception, like a missing process, arrives wrapped in a
        /// plain Exception and is logged first.
        /// </summary>
        public void Kill()
        {
            try
            {
                CurrentProcess.Kill();
            }
            catch (Exception ex)
            {
                Exception wrapped = new Exception("An error occourred while killing the process. Look at the inner exception for more details", ex);
                _log.Error("Kill", wrapped);
                throw wrapped;
            }
        }

        #region Private properties

        /// <summary>
        /// Returns the live start info object, not a copy, so any change made through it affects
        /// the next Start.
        /// </summary>
        private ProcessStartInfo  PSInfo
        {
            get
            {
                return _pSInfo;
            }
        }

        /// <summary>
        /// Returns the field without a null check, unlike the public runtime properties, which test
        /// for null before touching Process.
        /// </summary>
        private Process CurrentProcess
        {
            get
            {
                return _currentProcess;
            }
        }
        #endregion

        #endregion

        #region Events
        /// <summary>
        /// Raised with the driver as sender and the process's EventArgs, once for each exit the
        /// tracked process reports. Subscribers here stay attached across Start calls, because
        /// Start moves only the inner subscription from process to process.
        /// </summary>
        [MonitoringDescription("ProcessExited")]
        [Category("Behavior")]
        public event EventHandler Exited;

        /// <summary>
        /// Attached to the tracked process by Start. It runs on the thread Process raises Exited
        /// on, or through that process's SynchronizingObject when one is set, so subscribers cannot
        /// rely on running on the thread that called Start.
        /// </summary>
        void _currentProcess_Exited(object sender, EventArgs e)
        {
            // Read once, so a subscriber leaving on another thread cannot null it after the check.
            EventHandler exited = Exited;
            if(exited!=null)
            {
                // Sender becomes the driver; subscribers that need process details read them
                // through the driver's properties.
                exited(this,e);
            }
        }
        #endregion

        #region Private methods


        /// <summary>
        /// Copies selected settings from p into the driver's own start info, one branch per
        /// template bit; a bit absent from template leaves the target's value as it was. Example:
        /// template 21 (Basic) copies Arguments, Domain and FileName and skips the other fourteen.
        /// </summary>
        private void CopyProcessProperties(ProcessStartInfo p,ProcessCopyTemplate template)
        {
            // Checked again here so the method keeps its precondition for any caller, not only
            // Setup, which has already tested p.
            if(p==null)
            {
                throw new MITEBEX_ArgumentNullException(886L, "p", "Cannot copy properties from a null ProcessStartInfo reference !");
            }

            // Each branch asks MITEBEX_EnumFlagsSetHelper.IsAInB about one flag against the whole
            // template. Branch order does not matter, because each branch writes a different
            // property.
            if(MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.Arguments,template))
            {
                _pSInfo.Arguments = p.Arguments;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.CreateNoWindow, template))
            {
                _pSInfo.CreateNoWindow = p.CreateNoWindow;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.Domain, template))
            {
                _pSInfo.Domain = p.Domain;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.ErrorDialog, template))
            {
                _pSInfo.ErrorDialog = p.ErrorDialog;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.FileName, template))
            {
                 _pSInfo.FileName = p.FileName;
            }

              if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.LoadUserProfile, template))
              {
                  _pSInfo.LoadUserProfile = p.LoadUserProfile;
              }


            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.RedirectStandardError, template))
            {
                _pSInfo.RedirectStandardError = p.RedirectStandardError;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.RedirectStandardInput, template))
            {
                _pSInfo.RedirectStandardInput = p.RedirectStandardInput;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.RedirectStandardOutput, template))
            {
                _pSInfo.RedirectStandardOutput = p.RedirectStandardOutput;
            }

             if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.StandardErrorEncoding, template))
            {
                // The encodings apply only to redirected streams, so copying them matters together
                // with the redirect flags copied above.
                _pSInfo.StandardErrorEncoding = p.StandardErrorEncoding;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.StandardOutputEncoding, template))
            {
                _pSInfo.StandardOutputEncoding = p.StandardOutputEncoding;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.UserName, template))
            {
                _pSInfo.UserName = p.UserName;
            }
          
            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.Password, template))
            {
                _pSInfo.Password = p.Password;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.UseShellExecute, template))
            {
                _pSInfo.UseShellExecute = p.UseShellExecute;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.Verb, template))
            {
                 _pSInfo.Verb = p.Verb;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.WindowStyle, template))
            {
                _pSInfo.WindowStyle = p.WindowStyle;
            }

            if (MITEBEX_EnumFlagsSetHelper.IsAInB(ProcessCopyTemplate.WorkingDirectory, template))
            {
                _pSInfo.WorkingDirectory = p.WorkingDirectory;
            }
        }

        #endregion

        /// <summary>
        /// Every runtime property below follows one rule: with no started process it throws
        /// MITEBEX_Exception with its own numeric code (831 to 885) before touching Process. Otherwise
        /// it passes straight through to the Process member of the same name, along with that
        /// member's own exceptions.
        /// </summary>
        [MonitoringDescription("ProcessBasePriority")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int BasePriority
        {
            get
            {
                 // Each runtime property repeats this null test at its start, so no Process member
                 // is ever called while no process is tracked.
                 if (_currentProcess == null)
                 {
                     throw new MITEBEX_Exception(831L, noCurrentProcessCreatedExceptionMessage);
                 }
                return _currentProcess.BasePriority;
            }
        }

        [MonitoringDescription("ProcessEnableRaisingEvents")]
        [DefaultValue(false)]
        [Browsable(false)]
        public bool EnableRaisingEvents
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(832L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.EnableRaisingEvents;
            }
            set
            {
                // Setting true is what lets the tracked process raise Exited into the driver's
                // Exited event. It applies only to the current process, so after each Start it has
                // to be set again for the new one.
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(833L, noCurrentProcessCreatedExceptionMessage);
                }
                _currentProcess.EnableRaisingEvents = value;
            }
        }

        [MonitoringDescription("ProcessExitCode")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int ExitCode
        {
            get
            {
                // Past the null check, Process.ExitCode itself throws while the process is still
                // running, so callers check HasExited or wait for the Exited event first.
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(834L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.ExitCode;
            }
        }

        [MonitoringDescription("ProcessExitTime")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DateTime ExitTime
        {
            get
            {
                // Like ExitCode, this is available from Process only after the process has ended.
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(835L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.ExitTime;
            }
        }

        [MonitoringDescription("ProcessHandle")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IntPtr Handle
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(836L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.Handle;
            }
        }

        [MonitoringDescription("ProcessHandleCount")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int HandleCount
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(837L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.HandleCount;
            }
        }

        [MonitoringDescription("ProcessTerminated")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool HasExited
        {
            get
            {
                if (_currentProcess == null)
                {
                    // Reading HasExited first is how callers learn whether ExitCode and ExitTime
                    // can be read yet.
                    throw new MITEBEX_Exception(838L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.HasExited;
            }
        }

        [MonitoringDescription("ProcessId")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Id
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(839L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.Id;
            }
        }

        [MonitoringDescription("ProcessMachineName")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string MachineName
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(840L, noCurrentProcessCreatedExceptionMessage);
                }
                // For a process started on this machine, Process reports "." here.
                return _currentProcess.MachineName;
            }
        }

        [MonitoringDescription("ProcessMainModule")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ProcessModule MainModule
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(841L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.MainModule;
            }
        }

        [MonitoringDescription("ProcessMainWindowHandle")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IntPtr MainWindowHandle
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(842L, noCurrentProcessCreatedExceptionMessage);
                }
                // Zero when the process has no main window or has not created one yet. Process
                // caches the value, so a window created later appears only after Refresh is called
                // on the process Start returned.
                return _currentProcess.MainWindowHandle;
            }
        }

        [MonitoringDescription("ProcessMainWindowTitle")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MainWindowTitle
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(843L, noCurrentProcessCreatedExceptionMessage);
                }
                // Empty when there is no main window, and cached by Process in the same way as
                // MainWindowHandle.
                return _currentProcess.MainWindowTitle;
            }
        }

        [MonitoringDescription("ProcessMaxWorkingSet")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IntPtr MaxWorkingSet
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(844L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.MaxWorkingSet;
            }
            set
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(845L, noCurrentProcessCreatedExceptionMessage);
                }
                // Passed straight to Process.MaxWorkingSet; a value below MinWorkingSet is
                // rejected there, not here.
                _currentProcess.MaxWorkingSet = value;
            }
        }

        [MonitoringDescription("ProcessMinWorkingSet")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IntPtr MinWorkingSet
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(846L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.MinWorkingSet;
            }
            set
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(847L, noCurrentProcessCreatedExceptionMessage);
                }
                // Must stay at or below MaxWorkingSet; Process checks the pair when this is set.
                _currentProcess.MinWorkingSet = value;
            }
        }

        [MonitoringDescription("ProcessModules")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ProcessModuleCollection Modules
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(848L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.Modules;
            }
        }

        [MonitoringDescription("ProcessNonpagedSystemMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.NonpagedSystemMemorySize64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        public int NonpagedSystemMemorySize
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(849L, noCurrentProcessCreatedExceptionMessage);
                }
                // The int counter cannot express 2^31 bytes or more, and its 64-bit twin below,
                // which reports the full value, is hidden from COM. Process caches these numbers
                // from the first read until Refresh is called on it.
                return _currentProcess.NonpagedSystemMemorySize;
            }
        }

        [MonitoringDescription("ProcessNonpagedSystemMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long NonpagedSystemMemorySize64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(850L, noCurrentProcessCreatedExceptionMessage);
                }
                // Same counter as the int property above, without the 2^31-byte limit; reading it
                // also goes through the shared null test.
                return _currentProcess.NonpagedSystemMemorySize64;
            }
        }

        [MonitoringDescription("ProcessPagedMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.PagedMemorySize64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        public int PagedMemorySize
        {
            get
            {
               if (_currentProcess == null)
                    {
                        throw new MITEBEX_Exception(851L, noCurrentProcessCreatedExceptionMessage);
                    }
                    return _currentProcess.PagedMemorySize;
            }
        }

        [MonitoringDescription("ProcessPagedMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long PagedMemorySize64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(852L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PagedMemorySize64;
            }
        }

        [MonitoringDescription("ProcessPagedSystemMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.PagedSystemMemorySize64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        public int PagedSystemMemorySize
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(853L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PagedSystemMemorySize;
            }
        }

        [MonitoringDescription("ProcessPagedSystemMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long PagedSystemMemorySize64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(854L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PagedSystemMemorySize64;
            }
        }

        [MonitoringDescription("ProcessPeakPagedMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.PeakPagedMemorySize64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        public int PeakPagedMemorySize
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(855L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PeakPagedMemorySize;
            }
        }

        [MonitoringDescription("ProcessPeakPagedMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long PeakPagedMemorySize64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(856L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PeakPagedMemorySize64;
            }
        }

        [MonitoringDescription("ProcessPeakVirtualMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.PeakVirtualMemorySize64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        public int PeakVirtualMemorySize
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(857L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PeakVirtualMemorySize;
            }
        }

        [MonitoringDescription("ProcessPeakVirtualMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long PeakVirtualMemorySize64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(858L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PeakVirtualMemorySize64;
            }
        }


        [MonitoringDescription("ProcessPeakWorkingSet")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.PeakWorkingSet64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        public int PeakWorkingSet
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(859L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PeakWorkingSet;
            }
        }

        [MonitoringDescription("ProcessPeakWorkingSet")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long PeakWorkingSet64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(860L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PeakWorkingSet64;
            }
        }

        [MonitoringDescription("ProcessPriorityBoostEnabled")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool PriorityBoostEnabled
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(861L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PriorityBoostEnabled;
            }
            set
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(862L, noCurrentProcessCreatedExceptionMessage);
                }
                _currentProcess.PriorityBoostEnabled = value;
            }
        }

        [MonitoringDescription("ProcessPriorityClass")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProcessPriorityClass PriorityClass
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(863L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PriorityClass;
            }
            set
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(864L, noCurrentProcessCreatedExceptionMessage);
                }
                // Passed straight to Process.PriorityClass, so a value the process cannot take is
                // rejected there, with Process's own exception.
                _currentProcess.PriorityClass = value;
            }
        }

        [MonitoringDescription("ProcessPrivateMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.PrivateMemorySize64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        public int PrivateMemorySize
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(865L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PrivateMemorySize;
            }
        }

        [MonitoringDescription("ProcessPrivateMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long PrivateMemorySize64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(866L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PrivateMemorySize64;
            }
        }

        [MonitoringDescription("ProcessPrivilegedProcessorTime")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan PrivilegedProcessorTime
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(867L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.PrivilegedProcessorTime;
            }
        }

        [MonitoringDescription("ProcessProcessName")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ProcessName
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(868L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.ProcessName;
            }
        }

        [MonitoringDescription("ProcessProcessorAffinity")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IntPtr ProcessorAffinity
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(869L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.ProcessorAffinity;
            }
            set
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(870L, noCurrentProcessCreatedExceptionMessage);
                }
                // Bit n of the mask allows processor n, so a value of 3 restricts the process to
                // processors 0 and 1.
                _currentProcess.ProcessorAffinity = value;
            }
        }

        [MonitoringDescription("ProcessResponding")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Responding
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(871L, noCurrentProcessCreatedExceptionMessage);
                }
                    
                // Process judges this from the main window's message handling, and for a process
                // without a main window it reports true.
                return _currentProcess.Responding;
            }
        }

        [MonitoringDescription("ProcessSessionId")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SessionId
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(872L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.SessionId;
            }
        }

        [MonitoringDescription("ProcessStandardError")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public StreamReader StandardError
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(873L, noCurrentProcessCreatedExceptionMessage);
                }

                // The reader exists only if RedirectStandardError was true and UseShellExecute
                // false when Start ran; otherwise, past the null check, Process.StandardError
                // throws.
                return _currentProcess.StandardError;
            }
        }

        [MonitoringDescription("ProcessStandardInput")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public StreamWriter StandardInput
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(874L, noCurrentProcessCreatedExceptionMessage);
                }
                // Writable only when RedirectStandardInput was true and UseShellExecute false at
                // Start; the writer feeds the child's input.
                return _currentProcess.StandardInput;
            }
        }

        [MonitoringDescription("ProcessStandardOutput")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public StreamReader StandardOutput
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(875L, noCurrentProcessCreatedExceptionMessage);
                }
                // Needs RedirectStandardOutput true and UseShellExecute false at Start. Reading
                // this stream and StandardError to the end one after the other can stall if the
                // child fills the stream that is not being read.
                return _currentProcess.StandardOutput;
            }
        }

        [MonitoringDescription("ProcessStartTime")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime StartTime
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(876L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.StartTime;
            }
        }

        [MonitoringDescription("ProcessSynchronizingObject")]
        [DefaultValue("")]
        [Browsable(false)]
        public ISynchronizeInvoke SynchronizingObject
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(877L, noCurrentProcessCreatedExceptionMessage);
                }
                // When set, Process raises Exited through this object, so the driver's Exited
                // handler and its subscribers then run on that object's thread.
                return _currentProcess.SynchronizingObject;
            }
            set
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(878L, noCurrentProcessCreatedExceptionMessage);
                }
                // Applies to the current process only, like EnableRaisingEvents; a later Start
                // tracks a new process without this setting.
                _currentProcess.SynchronizingObject = value;
            }
        }

        [MonitoringDescription("ProcessThreads")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ProcessThreadCollection Threads
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(879L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.Threads;
            }
        }

        [MonitoringDescription("ProcessTotalProcessorTime")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan TotalProcessorTime
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(880L, noCurrentProcessCreatedExceptionMessage);
                }
                // Process reports this as the sum of PrivilegedProcessorTime and
                // UserProcessorTime.
                return _currentProcess.TotalProcessorTime;
            }
        }

        [MonitoringDescription("ProcessUserProcessorTime")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan UserProcessorTime
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(881L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.UserProcessorTime;
            }
        }

        [MonitoringDescription("ProcessVirtualMemorySize")]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.VirtualMemorySize64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int VirtualMemorySize
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(882L, noCurrentProcessCreatedExceptionMessage);
                } 
                return _currentProcess.VirtualMemorySize;
            }
        }

        [MonitoringDescription("ProcessVirtualMemorySize")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long VirtualMemorySize64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(883L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.VirtualMemorySize64;
            }
        }

        [MonitoringDescription("ProcessWorkingSet")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has been deprecated.  Please use System.Diagnostics.Process.WorkingSet64 instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
        public int WorkingSet
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(884L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.WorkingSet;
            }
        }

        [MonitoringDescription("ProcessWorkingSet")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        public long WorkingSet64
        {
            get
            {
                if (_currentProcess == null)
                {
                    throw new MITEBEX_Exception(885L, noCurrentProcessCreatedExceptionMessage);
                }
                return _currentProcess.WorkingSet64;
            }
        }



        #region ISerializableDeserializable implementation
        /// <summary>
        /// Writes the base content first, then the name, the description and the seventeen start
        /// info settings, in the same order as the template flags and each under its tag constant.
        /// String settings go through the _String variant and the others through the general
        /// overload. Only configuration is written; the tracked process and the Exited subscribers
        /// are not stored.
        /// </summary>
        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _name, nameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _description, descriptionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _pSInfo.Arguments, argumentsTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.CreateNoWindow, createNoWindowTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _pSInfo.Domain, domainTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.ErrorDialog, errorDialogTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _pSInfo.FileName, fileNameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.LoadUserProfile, loadUserProfileTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.RedirectStandardError, redirectStandardErrorTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.RedirectStandardInput, redirectStandardInputTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.RedirectStandardOutput, redirectStandardOutputTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.StandardErrorEncoding, standardErrorEncodingTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.StandardOutputEncoding, standardOutputEncodingTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _pSInfo.UserName, userNameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.Password, passwordTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.UseShellExecute, useShellExecuteTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _pSInfo.Verb, verbTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pSInfo.WindowStyle, windowStyleTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _pSInfo.WorkingDirectory, workingDirectoryTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        /// <summary>
        /// Loads into the existing fields instead of starting from Reset: each FromParentXmlNode
        /// call gets the field's current value with the tag name, and its result replaces the
        /// field. The tracked process and the subscriptions are untouched, so loaded settings take
        /// effect at the next Start.
        /// </summary>
        public override void FromXmlNode(XmlNode nodo)
        {
            if(nodo==null)
            {
                // A null node clears the driver before the throw, so a failed load does not leave
                // the old settings in place.
                Reset();
                throw new MITEBEX_ArgumentNullException(887L, "nodo", "Unable to deserialize because the given xml node is null");
            }

            // Written straight to the field, so unlike the Name setter this value does not pass
            // through SafeCastToString.
            _name =  SerializationProcessor.FromParentXmlNode(nodo,_name,nameTagName);
            _description = SerializationProcessor.FromParentXmlNode(nodo, _description, descriptionTagName);

            // Writes into whatever object _pSInfo refers to; after Setup with
            // ReplaceInnerReference that is the caller's ProcessStartInfo, which changes as well.
            _pSInfo.Arguments = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.Arguments, argumentsTagName);
            _pSInfo.CreateNoWindow = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.CreateNoWindow, createNoWindowTagName);
            _pSInfo.Domain= SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.Domain, domainTagName);
            _pSInfo.ErrorDialog = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.ErrorDialog, errorDialogTagName);
            _pSInfo.FileName = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.FileName, fileNameTagName);
            _pSInfo.LoadUserProfile = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.LoadUserProfile, loadUserProfileTagName);
            _pSInfo.RedirectStandardError = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.RedirectStandardError, redirectStandardErrorTagName);
            _pSInfo.RedirectStandardInput = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.RedirectStandardInput, redirectStandardInputTagName);
            _pSInfo.RedirectStandardOutput = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.RedirectStandardOutput, redirectStandardOutputTagName);
            _pSInfo.StandardErrorEncoding = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.StandardErrorEncoding, standardErrorEncodingTagName);
            _pSInfo.StandardOutputEncoding = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.StandardOutputEncoding, standardOutputEncodingTagName);
            _pSInfo.UserName = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.UserName, userNameTagName);
            _pSInfo.Password = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.Password, passwordTagName);
            _pSInfo.UseShellExecute = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.UseShellExecute, useShellExecuteTagName);
            _pSInfo.Verb = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.Verb, verbTagName);
            _pSInfo.WindowStyle = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.WindowStyle, windowStyleTagName);
            _pSInfo.WorkingDirectory = SerializationProcessor.FromParentXmlNode(nodo, _pSInfo.WorkingDirectory, workingDirectoryTagName);
        }
        #endregion

        #region IResettable implementation
        /// <summary>
        /// Restores the constructed state: empty name and description, a new ProcessStartInfo with
        /// framework defaults, and no tracked process. The constructor, each Setup overload and a
        /// null-node FromXmlNode call it before anything else. Dropping the process reference only
        /// forgets the process; it does not stop it.
        /// </summary>
        public void Reset()
        {
            try
            {
                _name = string.Empty;
                _description = string.Empty;
                _pSInfo= new ProcessStartInfo();
                _currentProcess = null;
            }
            catch (Exception ex)
            {
                // Any failure here is wrapped in MITEBEX_ResetException, with its own code and the
                // original exception as the inner one.
                throw new MITEBEX_ResetException(1152L, "Error while resetting the process driver", ex);
            }
        }
        #endregion

        #region MITEBEX_IHasDescription implementation

        /// <summary>
        /// Returns the stored text, which is empty after Reset; the Description getter comes
        /// through here.
        /// </summary>
        public string GetDescription()
        {
            return _description;
        }

        /// <summary>
        /// Setup and the Description setter both store through this method, so both paths apply
        /// SafeCastToString the same way.
        /// </summary>
        public void SetDescription(string description)
        {
            _description = Utils.MITEBEX_Utils.SafeCastToString(description);
        }
        #endregion

        #region MITEBEX_IHasDescription<string> Members

        /// <summary>
        /// Designer-facing wrapper over GetDescription and SetDescription; the attributes place it
        /// in the General category with its name shown in parentheses.
        /// </summary>
        [DisplayName("Description")]
        [ParenthesizePropertyName(true)]
        [Description("The verbose description of the process driver")]
        [Category("General")]
        [Browsable(true)]
        public string Description
        {
            get { return GetDescription(); }
            set { SetDescription(value); }
        }
        #endregion
        #region MITEBEX_IHasName Members

        /// <summary>
        /// Setup assigns the name through this property, so it gets the same SafeCastToString step
        /// as the description.
        /// </summary>
        [DisplayName("Name")]
        [ParenthesizePropertyName(true)]
        [Category("General")]
        [Browsable(true)]
        [Description("The friendly name associated to the process driver")]
        public string Name
        {
            get { return _name; }
            set { _name = Utils.MITEBEX_Utils.SafeCastToString(value); }
        }
        #endregion

        #region Logger

        /// <summary>
        /// One static log4net logger for the type, shared by every driver; Start, CloseMainWindow
        /// and Kill log their wrapped exceptions through it before rethrowing.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_ProcessDriver));
       
        #endregion

    }
}
