using System;

namespace MIROLIX.Flux.Result
{
    /// <summary>
    /// Outcome of one data-access call: the class that made it, and the exception when it failed
    /// (null when it worked).
    /// </summary>
    public class FluxResult
    {
        public string ClassName { get; }

        public Exception Exception { get; }

        public FluxResult(string className)
        {
            ClassName = className;
        }

        public FluxResult(string className, Exception ex)
        {
            ClassName = className;
            Exception = ex;
        }
    }
}
