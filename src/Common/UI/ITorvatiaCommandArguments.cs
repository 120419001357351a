namespace QuataNex.Common.UI {
    /// <summary>
    /// Marks the argument classes of the JSON commands; JsonCommands finds them by their DisplayName.
    /// </summary>
    public interface ITorvatiaCommandArguments
    {
    }
}
