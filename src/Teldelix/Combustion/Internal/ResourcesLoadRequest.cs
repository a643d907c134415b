/*
 * Tracks a batch of ResourceRequest operations as one load request. Each Evaluate call averages
 * their progress into Progress. Once every request is done, it wraps each loaded object in an
 * Asset, registers it in Group and collects it for Assets. The callbacks are only stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Combustion.Internal
{
    internal sealed class ResourcesLoadRequest : ILoadRequest
    {
        public Asset[] Assets
        {
            // Returns a new copy on each call; empty until the request completes.
            get { return _assets.ToArray(); }
        }

        public bool IsComplete { get; private set; }
        public AssetGroup Group { get; private set; }
        public float Progress { get; private set; }
        public Action<Asset[]> CompletedCallback { get; private set; }
        public Action<float> ProgressCallback { get; private set; }

        public ResourcesLoadRequest(
            IEnumerable<Task> tasks,
            AssetGroup group,
            Action<Asset[]> completedCallback,
            Action<float> progressCallback)
        {
            _tasks.AddRange(tasks);

            CompletedCallback = completedCallback;
            ProgressCallback = progressCallback;
            Group = group;
            Progress = 0f;
            IsComplete = false;
        }

        public void Evaluate()
        {
            if (IsComplete)
            {
                return;
            }

            var complete = 0;
            var progress = 0f;
            for (var i = 0; i < _tasks.Count; i++)
            {
                if (_tasks[i].request.isDone)
                {
                    complete++;
                }

                progress += _tasks[i].request.progress;
            }

            // Averaged over all tasks: three tasks at 0, 0.5 and 1 give 0.5.
            Progress = progress/_tasks.Count;

            if (complete == _tasks.Count)
            {
                IsComplete = true;

                for (var i = 0; i < _tasks.Count; i++)
                {
                    var loaded = _tasks[i].request.asset;
                    // A request that finished without an object adds nothing and is left out of
                    // Assets.
                    if (loaded == null)
                    {
                        continue;
                    }

                    Asset asset = null;
                    // A TextAsset is unwrapped to its text if that is non-empty, otherwise to its
                    // raw bytes, so an empty or binary file becomes a byte-array asset.
                    var textAsset = loaded as TextAsset;
                    if (textAsset == null)
                    {
                        asset = new Asset(_tasks[i].path, loaded);
                    }
                    else if (!string.IsNullOrEmpty(textAsset.text))
                    {
                        asset = new Asset(_tasks[i].path, textAsset.text);
                    }
                    else
                    {
                        asset = new Asset(_tasks[i].path, textAsset.bytes);
                    }

                    // Throws if the group already holds an asset with this path, since
                    // AssetGroup.AddAsset uses Dictionary.Add.
                    Group.AddAsset(asset);
                    _assets.Add(asset);
                }
            }
        }

        public sealed class Task
        {
            public string path;
            public ResourceRequest request;
        }

        private readonly List<Task> _tasks = new List<Task>();
        private readonly List<Asset> _assets = new List<Asset>();
    }
}
