/*
 * Tracks a batch of WWW downloads as one load request and turns the finished downloads into Asset
 * objects. Each call to Evaluate recomputes Progress from all tasks. Only when every task reports
 * done does it mark the request complete, build an asset per successful download according to the
 * task's AssetType, register each in Group and fill Assets. The two callbacks are only stored
 * here, never invoked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Combustion.Internal
{
    internal sealed class HTTPLoadRequest : ILoadRequest
    {
        /// <summary>
        /// Null until Evaluate sees every task done; then it holds only the downloads that produced
        /// an asset, in task order.
        /// </summary>
        public Asset[] Assets { get; private set; }
        public bool IsComplete { get; private set; }
        public AssetGroup Group { get; private set; }
        public float Progress { get; private set; }
        public Action<Asset[]> CompletedCallback { get; private set; }
        public Action<float> ProgressCallback { get; private set; }

        public HTTPLoadRequest(
            IEnumerable<Task> tasks,
            AssetGroup group,
            Action<Asset[]> completedCallback,
            Action<float> progressCallback)
        {
            // The sequence is copied, so later changes to the caller's collection do not affect
            // this request.
            _tasks.AddRange(tasks);

            Group = group;
            CompletedCallback = completedCallback;
            ProgressCallback = progressCallback;
        }

        public void Evaluate()
        {
            // Once complete, the assets are already built and registered, so later calls do
            // nothing and cannot add them to Group twice.
            if (IsComplete)
            {
                return;
            }

            var complete = 0;
            var progress = 0f;
            for (var i = 0; i < _tasks.Count; i++)
            {
                if (_tasks[i].www.isDone)
                {
                    complete++;
                }

                progress += _tasks[i].www.progress;
            }

            // Mean of the per-task progress values; for example, two tasks at 1.0 and 0.5 give
            // 0.75. With no tasks this is 0f/0, which is NaN, and the request completes at once
            // with an empty array.
            Progress = progress/_tasks.Count;

            if (complete == _tasks.Count)
            {
                IsComplete = true;

                var assets = new List<Asset>();
                for (var i = 0; i < _tasks.Count; i++)
                {
                    var www = _tasks[i].www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.LogErrorFormat("Failed to load asset for path '{0}'. Reason: {1}", www.url, www.error);
                        }

                        // A failed download is logged only in debug builds and yields no asset,
                        // but its WWW is still released.
                        www.Dispose();
                    }
                    else
                    {
                        Asset asset = null;
                        switch (_tasks[i].type)
                        {
                            case AssetType.AssetBundle:
                                asset = new BundleAsset(_tasks[i].path, www.assetBundle);
                                break;

                            case AssetType.AudioClip:
                                asset = new Asset(_tasks[i].path, www.audioClip);
                                // Audio and texture assets are flagged ShouldDestroy; text and
                                // byte-array assets are not.
                                asset.ShouldDestroy = true;
                                break;

                            case AssetType.Texture:
                                asset = new Asset(_tasks[i].path, www.texture);
                                asset.ShouldDestroy = true;
                                break;

                            case AssetType.TextureNonReadable:
                                asset = new Asset(_tasks[i].path, www.textureNonReadable);
                                asset.ShouldDestroy = true;
                                break;

                            // Movies are not converted: asset stays null, so nothing is added,
                            // though the WWW is still disposed below.
                            case AssetType.Movie:
                                if (Debug.isDebugBuild)
                                {
                                    Debug.LogErrorFormat(
                                        "The AssetManager does not support movie file types ({0}). Use the WWW class to stream the movie.",
                                        _tasks[i].path);
                                }
                                break;

                            case AssetType.Text:
                                asset = new Asset(_tasks[i].path, www.text);
                                break;

                            case AssetType.ByteArray:
                                asset = new Asset(_tasks[i].path, www.bytes);
                                break;

                            default:
                                if (Debug.isDebugBuild)
                                {
                                    Debug.LogErrorFormat(
                                        "Unsupported format encountered for loaded asset '{0}'.",
                                        _tasks[i].path);
                                }
                                break;
                        }

                        if (asset != null)
                        {
                            // AddAsset keys the group by path with Dictionary.Add, so an asset
                            // whose path is already in the group throws here.
                            Group.AddAsset(asset);
                            assets.Add(asset);
                        }

                        www.Dispose();
                    }
                }

                Assets = assets.ToArray();
            }
        }

        /// <summary>
        /// One download: the path used as the asset's key, the WWW doing the transfer, and the type
        /// that decides how its result is read.
        /// </summary>
        public class Task
        {
            public string path;
            public WWW www;
            public AssetType type;
        }

        private readonly List<Task> _tasks = new List<Task>();
    }
}
