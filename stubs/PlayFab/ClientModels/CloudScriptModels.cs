// Stand-in for the PlayFab client SDK: CloudScript request and result models (only the members src/ uses).
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        /// <summary>The scripts pass a Dictionary&lt;string, string&gt; (or null).</summary>
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
    }

    public class ExecuteCloudScriptResult
    {
        /// <summary>A PlayFab.Json.JsonObject holding the function's answer.</summary>
        public object FunctionResult;
        public List<LogStatement> Logs;
        public ScriptExecutionError Error;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
    }
}
