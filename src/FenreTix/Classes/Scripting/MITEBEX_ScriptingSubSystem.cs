/*
 * Runs XML scripts by matching each element's name to a handler in a name-to-handler table. The
 * constructor seeds the table with "commandsGroup". Other components add their handlers through
 * SubscribeScriptingCapabilities, which rejects the whole batch if any name is already taken.
 * ExecuteXmlScript logs and invokes the matching handler and quietly ignores unknown names. The
 * commandsGroup handler feeds each child element back into ExecuteXmlScript, so groups can nest to
 * any depth.
 */
using System.Collections.Generic;
using System.Xml;
using FenreTix.Classes.Events;
using FenreTix.Classes.Reflection;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Scripting
{
    [ComVisible(true)]
    public class MITEBEX_ScriptingSubSystem : MITEBEX_Service , MITEBEX_IExecuteXmlScript
    {
        public MITEBEX_ScriptingSubSystem(MITEBEX_IService parent) : base(parent)
        {
            // The field initializer for the table runs before the base constructor, so the table
            // already exists when this line adds to it.
            this._scriptCommandsBinding.Add("commandsGroup", ExecuteXmlScript_CommandsGroup);
        }        
        private readonly SortedList<string, MITEBEX_ScriptNodeCommandHandler> _scriptCommandsBinding = new SortedList<string, MITEBEX_ScriptNodeCommandHandler>();
        /// <summary>
        /// The returned list is the live table, so entries added through it skip the duplicate
        /// check in SubscribeScriptingCapabilities.
        /// </summary>
        public SortedList<string, MITEBEX_ScriptNodeCommandHandler> ScriptCommandsBinding { get { return this._scriptCommandsBinding; } }

        #region MITEBEX_Service METHODS

        /// <summary>
        /// Returns the name of the service
        /// </summary>
        public override string Name
        {
            get
            {
                return "Scripting subsystem";
            }
        }

        #endregion 

        /// <summary>
        /// Used to add a new script command a scripting hanlder. 
        /// </summary>
        public SortedList<string,MITEBEX_ScriptNodeCommandHandler> SubscribeScriptingCapabilities(MITEBEX_IHasXmlScriptingCapabilities scriptingProvider)
        {
            if (scriptingProvider == null) { throw new MITEBEX_ArgumentNullException(730, "scriptingProvider", "Cannot use a null provider to wire-up scripting capabilities"); }

            SortedList<string, MITEBEX_ScriptNodeCommandHandler> outputBindings;

            if  (MITEBEX_UtilsReflection.IsInstanceDerivedFromType(scriptingProvider, typeof(MITEBEX_IHasXmlScriptingCapabilities)))
            {
                // If the provider returns null, nothing is registered and null goes back to the
                // caller. Otherwise the caller gets the provider's own list instance.
                outputBindings = scriptingProvider.GetXmlScriptingHandlers();
                if (outputBindings != null)
                {
                    foreach (KeyValuePair<string, MITEBEX_ScriptNodeCommandHandler> binding in outputBindings)
                    {
                        // Every binding is checked before any is added, so a duplicate key
                        // leaves none of this provider's bindings registered.
                        if (this._scriptCommandsBinding.ContainsKey(binding.Key))
                        {
                            throw new MITEBEX_InvalidOperationException(731,"Cannot subscribe to the scripting capabilities of '" + scriptingProvider +  "' because the given command binding '" + binding.Key + "' already exists");
                        }
                    }
                    foreach (KeyValuePair<string, MITEBEX_ScriptNodeCommandHandler> binding in outputBindings)
                    {
                        // Add cannot throw here, because the loop above proved every key is new
                        // and a SortedList holds no repeated keys.
                        this._scriptCommandsBinding.Add(binding.Key, binding.Value);
                    }
                }
                
            }
            else
            {
                outputBindings = new SortedList<string, MITEBEX_ScriptNodeCommandHandler>();
            }

            return outputBindings;
        }

        #region ScriptExecutionHandlers

        public void ExecuteXmlScript(MITEBEX_IIdentityProfile identity, XmlNode scriptNode, MITEBEX_IEventsList executionLog)
        {
            if (scriptNode == null) { throw new MITEBEX_ArgumentNullException(732, "scriptNode", "Cannot execute a null script node"); }

            if (this._scriptCommandsBinding.ContainsKey(scriptNode.Name))
            {
                // The log is used only when a command matches, so a null executionLog fails only
                // for known names.
                executionLog.Add(new MITEBEX_Event("Found command " + scriptNode.Name, string.Empty));
                this._scriptCommandsBinding[scriptNode.Name](identity, scriptNode, executionLog);
            }
        }
                     
        void ExecuteXmlScript_CommandsGroup(MITEBEX_IIdentityProfile identity, XmlNode scriptNode, MITEBEX_IEventsList executionLog)
        {
            // A group without a "name" attribute is logged as "Anonymous".
            string nomeCommand = MITEBEX_UtilsXml.SafeAttributeGet(scriptNode, "name", "Anonymous");
            executionLog.Add(new MITEBEX_Event("Begin executing '" + nomeCommand + "' commands group", string.Empty));

            // ChildNodes also holds text and comment nodes, named "#text" and "#comment". Each of
            // them is logged, then skipped by ExecuteXmlScript unless a handler is registered
            // under that name.
            for (int i = 0; i < scriptNode.ChildNodes.Count; i++)
            {
                XmlNode commandNode = scriptNode.ChildNodes[i];

                executionLog.Add(new MITEBEX_Event("Executing command " + nomeCommand + "[" + i + "] -> " + commandNode.Name, string.Empty));

                this.ExecuteXmlScript(identity, commandNode, executionLog);
            }
            executionLog.Add(new MITEBEX_Event("End executing commands group", string.Empty));
        }

        #endregion



    }

}
