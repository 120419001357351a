/*
 * Maps the "App" text command to application-wide actions: after an error-free parse, each set
 * flag runs its action in a fixed order, which is starting network processing, pausing it, then
 * resetting the cached network card list.
 */
using BizArk.ConsoleApp;
using QuataNex.Common.UI;

namespace QuataNex.LPE.Core.CmdLine
{
    [StringCommand("App")]
    public class AppArgs : CommandLineBase
    {
        public bool Start { get; set; }

        public bool Stop { get; set; }

        [CmdLineArg("rNICs")]
        public bool ResetNetworkCardList { get; set; }

        public override void RunCommand()
        {
            if (HasErrors) { return; }
            if (Start)
            {
                NetworkProcessor.Start();
            }
            if (Stop)
            {
                NetworkProcessor.Pause();
            }
            if (ResetNetworkCardList)
            {
                PCapReceivePort.ResetCache();
            }
        }
    }
}
