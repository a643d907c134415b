using System;

namespace Teldelix.Combustion.Internal
{
        /// <summary>
        /// Defines a load request used to identify resources to import.
        /// 
        /// This interface can be further inherited to provide additional functionality with regards to the requests themselves,
        /// such as determining if the required resources have been downloaded, providing progress, etc.
        /// </summary>
        interface ILoadRequest
        {
                /// <summary>
                /// Assets, Group and the progress values are read through this contract. It
                /// declares no setters.
                /// </summary>
                bool IsComplete { get; }
                Asset[] Assets { get; }
                AssetGroup Group { get; }
                float Progress { get; }
                /// <summary>
                /// Both callbacks are get-only here, so callers using this interface cannot replace
                /// them after the request exists.
                /// </summary>
                Action<Asset[]> CompletedCallback { get; }
                Action<float> ProgressCallback { get; }
                void Evaluate();
        }
}
