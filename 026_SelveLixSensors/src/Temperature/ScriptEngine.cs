/*
 * Runs a configured PowerShell script on every temperature reading when PowerShell is installed,
 * exposing the reading as $Alert. The script file is read again for each reading, so edits apply
 * from the next one.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.IO;

using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    internal class ScriptEngine
    {
        public string ScriptFile { get; set; }

        public void Monitor_TemperatureRead(object sender, DeviceEventArgs ea)
        {
            if (SelveLix.Common.PowerShell.IsInstalled())
            {
                TemperatureData data = (ea as TemperatureReadEventArgs).Data;

                // A file-read error here is outside RunScript's try, so it propagates to the event
                // raiser.
                string scriptText = File.ReadAllText(ScriptFile);
                RunScript(scriptText, data);
            }
        }

        private void RunScript(string scriptText, TemperatureData scriptData)
        {
            try
            {
                using (Runspace runspace = RunspaceFactory.CreateRunspace())
                {
                    runspace.Open();

                    // in order for the script to use the data.
                    runspace.SessionStateProxy.SetVariable("Alert", scriptData);

                    Pipeline pipeline = runspace.CreatePipeline();
                    pipeline.Commands.AddScript(scriptText);
                    // Invoke runs synchronously on the event's thread; its returned output is
                    // discarded.
                    pipeline.Invoke();
                    
                    runspace.Close();
                }
            }
            catch(Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }
    }
}
