namespace Trollpants.CloudOnce.Internal.Providers
{
    /// <summary>
    /// Genric cloud provider storage capable of saving and loading values to the connected cloud provider.
    /// </summary>
    public interface ICloudStorageProvider
    {
        /// <summary>
        /// Both return void, so any outcome has to be reported outside the call.
        /// </summary>
        void Save();
        void Load();
    }
}
