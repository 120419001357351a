/*
 * Contract for an action that takes no arguments and is run through RunCommand.
 */
namespace QuataNex.Common.UI {
    public interface ICommand {
        void RunCommand();
    }
}
