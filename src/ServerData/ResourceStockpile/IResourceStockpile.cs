using System;

namespace ServerData.ResourceStockpile
{
    /// <summary>
    /// Event handler signal when a resource value has changed.
    /// </summary>
    /// <param name="resourceType"></param>
    /// <param name="newValue"></param>
    public delegate void ResourceChangedHandler(ResourceDescription.Type resourceType, int newValue);

    public interface IResourceStockpile
    {
        /// <summary>
        /// Handlers receive the new value for the type and no change amount.
        /// </summary>
        event ResourceChangedHandler ResourceChanged;

        /// <summary>
        /// Reads the current amount held for a single resource type.
        /// </summary>
        int GetResource(ResourceDescription.Type type);
    }
}
