/*
 * Parses command-line tokens of the form name=value into a sorted name-to-value map and offers
 * typed lookups that fall back to a caller default. Initialize empties the map, then adds each
 * token that splits into exactly two parts with a non-empty name, echoing each accepted pair to
 * the console. The constructor taking args chains to the parameterless one and then runs
 * Initialize with the super-administrator identity built when the field was initialized. Each
 * getter returns its default when the name is absent, and otherwise leaves the conversion to the
 * utility cast.
 */
using System;
using System.Collections.Generic;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;
using log4net;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Application
{
    [ComVisible(true)]
    public class MITEBEX_ApplicationArgumentsProcessor: MITEBEX_Initialize<string[]>
    {
        /// <summary>
        /// Keys keep the exact text before the '=', so "Port=1" and "port=1" become separate
        /// entries.
        /// </summary>
        private readonly SortedList<string, string> _arguments = new SortedList<string,string>();
        private readonly MITEBEX_IIdentityProfile _identity = MITEBEX_IdentityProfile.CreateSuperAdministrator();

        public MITEBEX_IIdentityProfile Identity { get { return this._identity; } }

        public MITEBEX_ApplicationArgumentsProcessor(string[] args):this()
        {
            Initialize(args, Identity);
        }
        public MITEBEX_ApplicationArgumentsProcessor()
        {
        }

        public SortedList<string,string> Arguments
        {
            get { return this._arguments; }
        }

        public string GetArgumentValue_String(string argName, string defVal)
        {
            if (this.Arguments.ContainsKey(argName))
            {
                return MITEBEX_Utils.SafeCastToStringIfEmptyOrNull(this.Arguments[argName], defVal);
            }

            return defVal;
        }

        public int GetArgumentValue_Int32(string argName, int defVal)
        {
            if (this.Arguments.ContainsKey(argName))
            {
                return MITEBEX_Utils.SafeCastToInt32(this.Arguments[argName], defVal);
            }

            return defVal;
        }

        public bool GetArgumentValue_Boolean(string argName, bool defVal)
        {
            if (this.Arguments.ContainsKey(argName))
            {
                return MITEBEX_Utils.SafeCastToBool(this.Arguments[argName], defVal);
            }

            return defVal;
        }

        public void Initialize(string[] args, MITEBEX_IIdentityProfile identity)
        {
            // Clearing first means a second Initialize replaces the earlier arguments instead of
            // adding to them, and null or empty input leaves the map empty.
            this._arguments.Clear();

            if (args == null || args.Length == 0) { return; }

            for (int i = 0; i < args.Length; i++)
            {
                string arg = MITEBEX_Utils.SafeCastToStringIfEmptyOrNull(args[i], string.Empty);
                string[] splitted = arg.Split('=');

                // A token with a second '=' is dropped, not joined: "a=b=c" splits into three
                // parts. A bare "flag" yields one part and is dropped too.
                if (splitted.Length != 2) { continue; }

                string variableName = splitted[0];
                string variableValue = splitted[1];

                if (string.IsNullOrEmpty(variableName)) { continue; }

                // SortedList.Add throws ArgumentException on a repeated name, so "x=1 x=2" fails
                // on the second token.
                this._arguments.Add(variableName, variableValue);
                Console.WriteLine(variableName + " = " + variableValue);
            }
            
        }
    }

}
