namespace TrilleonAutomation.Dependency
{
    /// <summary>
    /// Incoming or outgoing connections
    /// </summary>
    public enum DependencyNodeConnectionType
    {
        /// <summary>
        /// Incoming connections
        /// </summary>
        Incoming,

        /// <summary>
        /// Outgoing connections
        /// </summary>
        Outgoing
    }
}
