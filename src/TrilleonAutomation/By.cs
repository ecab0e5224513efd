namespace TrilleonAutomation
{
    /// <summary>
    /// Determines the type of method for selecting GameObjects
    /// </summary>
    public enum By
    {
        /// <summary>
        /// Defaulted to by, not for public use.
        /// </summary>
        Default,

        /// <summary>
        /// Selection by tag name only.
        /// </summary>
        TagName,

        /// <summary>
        /// Selection by text content only.
        /// </summary>
        TextContent,

        /// <summary>
        /// Selection by Image name only.
        /// </summary>
        ImageFileName,

        /// <summary>
        /// Selection by GameObject type name only. i.e. Button.
        /// </summary>
        GameObjectType,

        /// <summary>
        /// Selection by components attached to the GameObject.
        /// </summary>
        ContainsComponent,

        /// <summary>
        /// Selection by the location of the GameObject in the scene hierarchy.
        /// </summary>
        Hierarchy,

        /// <summary>
        /// Selection by the name of the GameObject.
        /// </summary>
        Name
    }
}
