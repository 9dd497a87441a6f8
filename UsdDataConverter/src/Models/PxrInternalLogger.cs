/*
 * Passes USD diagnostic messages to an NLog logger after the base handler has run.
 * SceneHandlerBuilder installs a new instance as the global USD diagnostic handler.
 */
using NLog;
using pxr;

namespace UsdDataConverter.Models
{
    internal class PxrInternalLogger : DiagnosticHandler
    {
        private static readonly Logger Logger = NLog.LogManager.GetLogger("Internal USD logger");

        public PxrInternalLogger()
        {
            // Instance points to the most recently constructed handler and replaces any earlier
            // one.
            Instance = this;
        }

        public static PxrInternalLogger Instance { get; private set; }

        public string LastError { get; private set; }

        #region Additional logger functions + override

        public override void OnError(string msg)
        {
            base.OnError(msg);
            Logger.Error(msg);
        }

        public override void OnFatalError(string msg)
        {
            // Fatal errors are logged at the same Error level as ordinary errors.
            base.OnFatalError(msg);
            Logger.Error(msg);
        }

        public override void OnInfo(string msg)
        {
            base.OnInfo(msg);
            Logger.Info(msg);
        }

        public override void OnWarning(string msg)
        {
            base.OnWarning(msg);
            Logger.Warn(msg);
        }

        #endregion
    }
}
