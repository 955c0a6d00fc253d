/*
 * Supplies the host object that PowerShellEngine gives each new runspace. Cultures follow the
 * calling thread at each read, and the name and version come from this assembly's metadata. The
 * instance id is fixed for each host object, and UI is null. The nested-prompt, application and
 * exit notifications do nothing.
 */
namespace ScriptHosting
{
    using System;
    using System.Globalization;
    using System.Management.Automation.Host;
    using System.Reflection;
    using System.Threading;

    internal sealed class PowerShellHost : PSHost
    {
        // Fields
        private Guid instanceId = Guid.NewGuid();

        // Properties
        public override CultureInfo CurrentCulture
        {
            get
            {
                return Thread.CurrentThread.CurrentCulture;
            }
        }

        public override CultureInfo CurrentUICulture
        {
            get
            {
                return Thread.CurrentThread.CurrentUICulture;
            }
        }

        public override Guid InstanceId
        {
            get
            {
                return this.instanceId;
            }
        }

        public override string Name
        {
            get
            {
                // The name is the Title of this assembly's AssemblyTitleAttribute.
                AssemblyTitleAttribute attribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(base.GetType().Assembly, typeof(AssemblyTitleAttribute));
                return attribute.Title;
            }
        }

        public override PSHostUserInterface UI
        {
            get
            {
                // No user interface object is offered to the runspace.
                return null;
            }
        }

        public override Version Version
        {
            get
            {
                return base.GetType().Assembly.GetName().Version;
            }
        }

        // Methods
        public override void EnterNestedPrompt()
        {
        }

        public override void ExitNestedPrompt()
        {
        }

        public override void NotifyBeginApplication()
        {
        }

        public override void NotifyEndApplication()
        {
        }

        /// <summary>
        /// An exit request from a script is accepted and its exit code is discarded.
        /// </summary>
        public override void SetShouldExit(int exitCode)
        {
        }
    }
}
