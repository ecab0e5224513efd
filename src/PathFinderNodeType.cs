/// <summary>
/// Values are distinct powers of two, so they combine bitwise, e.g. Start | Path = 33.
/// </summary>
public enum PathFinderNodeType {
        /// <summary>
        /// The start node
        /// </summary>
        Start = 1,
        /// <summary>
        /// The end node
        /// </summary>
        End = 2,
        /// <summary>
        /// The open list node
        /// </summary>
        Open = 4,
        /// <summary>
        /// The close list node
        /// </summary>
        Close = 8,
        /// <summary>
        /// Current Node
        /// </summary>
        Current = 16,
        /// <summary>
        /// Path Node
        /// </summary>
        Path = 32
    }
