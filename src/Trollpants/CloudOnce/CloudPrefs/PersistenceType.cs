using Trollpants.CloudOnce.Internal;

namespace Trollpants.CloudOnce.CloudPrefs
{
    /// <summary>
    /// Describes how local values in preferences is handled when new
    /// the cloud has no value for it.
    /// </summary>
    public enum PersistenceType : short
    {
        /// <summary>
        /// Backed by short. Latest holds 0, so an unset PersistenceType is Latest.
        /// </summary>
        Latest,
        Highest,
        Lowest
    }
}
