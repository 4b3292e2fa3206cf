namespace LunarConsolePluginInternal
{
    /// <summary>
    /// Implement this interface in order to receive notifications about registry changes.
    /// </summary>
    public interface ICRegistryDelegate
    {
        /// <summary>
        /// Invoked after new action has been registered.
        /// </summary>
        /// <param name="registry">parent registry instance</param>
        /// <param name="action">registered action</param>
        void OnActionRegistered(CRegistry registry, CAction action);

        /// <summary>
        /// Invoked after new variable has been registered.
        /// </summary>
        /// <param name="registry">parent registry instance</param>
        /// <param name="cvar">registered variable</param>
        void OnVariableRegistered(CRegistry registry, LunarConsolePlugin.CVar cvar);

        /// <summary>
        /// Invoked after action has been unregistered.
        /// </summary>
        /// <param name="registry">parent registry instance</param>
        /// <param name="action">unregistered action</param>
        void OnActionUnregistered(CRegistry registry, CAction action);
    }
}
