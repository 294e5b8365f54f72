/*
 * Holds the outcome of one diagnostic test on a target and turns it into text. The result is
 * either passed in directly or produced by running a test delegate in the constructor. In that
 * case an exception from the delegate becomes a Failed result, with the exception as its details.
 * ShortDescription is empty for a successful test. Description always gives the test name and
 * result, and adds details when the test did not succeed.
 */
using System;
using System.Text;
using Due.Sys.Diagnosys;
using FenreTix.Classes.Utils;
using Due.Utils;
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public sealed class Due_DiagnosysDescriptor : Due_IHasShortDescription, Due_IHasDescription
    {
        public Due_DiagnosysDescriptor(object target, string testName, string testDescription, Due_DiagnosysResult result)
            : this(target, testName, testDescription, result, null)
        { }

        public Due_DiagnosysDescriptor(object target, string testName, string testDescription, Due_DiagnosysResult result, object resultDetails)
        {
            Target = target;
            TestName = testName;
            TestDescription = testDescription;
            Result = result;
            ResultDetails = resultDetails;
        }

        /// <summary>
        /// With a null testAction, Result keeps the default value of Due_DiagnosysResult and
        /// ResultDetails stays null.
        /// </summary>
        public Due_DiagnosysDescriptor(object target, string testName, string testDescription, EventHandler<Due_DiagnosysResultArgs> testAction)
        {
            Target = target;
            TestName = testName;
            TestDescription = testDescription;

            if (testAction != null)
            {
                try
                {
                    Due_DiagnosysResultArgs args = new Due_DiagnosysResultArgs();
                    // The handler receives this descriptor as sender, with Result still unset, and
                    // reports its outcome through args.
                    testAction(this, args);
                    Result = args.Result;
                    ResultDetails = args.ResultDetails;
                }
                catch (Exception e)
                {
                    // Any exception thrown by the handler is kept as the result details instead of
                    // propagating out of the constructor.
                    Result = Due_DiagnosysResult.Failed;
                    ResultDetails = e;
                }
            }
        }
        public object Target { get; set; }
        public string TestName { get; set; }
        public string TestDescription { get; set; }
        public Due_DiagnosysResult Result { get; set; }
        public object ResultDetails { get; set; }

        public override string ToString()
        {
            return Description;
        }

        public string ShortDescription
        {
            get
            {
                // Only Successed yields an empty string; Failed, Unknown and any other value yield
                // "TestName:TestDescription".
                switch (Result)
                {
                    case Due_DiagnosysResult.Successed:
                        {
                            return string.Empty;
                        }
                    case Due_DiagnosysResult.Failed:
                    case Due_DiagnosysResult.Unknown:
                    default:
                        {
                            return TestName + ":" + TestDescription;
                        }
                }
            }
        }

        public string Description
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // The format string uses only indices 0 and 2, so Target is passed but never
                // printed; e.g. test "DbCheck" with result Failed gives "DbCheck: Failed".
                sb.AppendFormat("{0}: {2}", TestName, Target, Result);
                if (Result != Due_DiagnosysResult.Successed)
                {
                    string details = TestDescription;
                    if (Due.Utils.Due_StringUtils.HasContent(details))
                    {
                        sb.Append("\r\n  -Details: ");
                        sb.Append(details);
                    }
                    string descr = Due.Utils.Due_StringUtils.ToString(ResultDetails, string.Empty);
                    // Result details are appended only when their text differs from
                    // TestDescription, so the same text does not appear twice.
                    if (Due.Utils.Due_StringUtils.HasContent(descr) && details != descr)
                    {
                        sb.Append("\r\n  -Result Details: ");
                        sb.Append(descr);
                    }
                }
                return sb.ToString();
            }
        }
    }

}
