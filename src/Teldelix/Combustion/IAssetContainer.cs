namespace Teldelix.Combustion
{
        /// <summary>
        /// Defines an <see cref="Asset"/> container such as an <see cref="AssetGroup"/> or <see cref="AssetBundle"/>. 
        /// </summary>
        internal interface IAssetContainer : System.IDisposable
        {
                /// <summary>
                /// Gets all of the child assets contained by this instance.
                /// </summary>
                /// <returns>An array of <see cref="Asset"/> instances.</returns>
                Asset[] Assets { get; }

                /// <summary>
                /// Obtains a reference to the asset with the specified path from the container.
                /// </summary>
                /// <returns>A reference to the specified <see cref="Asset"/> instance, or <c>null</c> if it cannot be found or is not ready.</returns>
                Asset GetAsset(string path);
        }
}
