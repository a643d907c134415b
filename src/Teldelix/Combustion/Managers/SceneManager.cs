/*
 * Starts asynchronous Unity scene loads, keeps one pending operation per level name, and reports
 * their progress and completion. LoadLevel and LoadLevelAdditive either attach the caller's
 * callback to an existing operation for that name, or start a new one and raise LoadStarted.
 * OnUpdate polls every pending operation each frame and raises LoadProgressUpdate. Once progress
 * reaches 1 it runs the callbacks and raises LoadComplete, then drops operations whose isDone is
 * set.
 */
using System;
using System.Collections.Generic;

using Teldelix.Combustion.Attributes;

using UnityEngine;

namespace Teldelix.Combustion.Managers
{
	[BoilerplateDescription("Scene loading services.")]
	public sealed class SceneManager : BaseManager
		{
		/// <summary>
		/// wasLoaded is true when a tracked load completes. It is false when no load was started,
		/// as for the current level or an empty name in a batch.
		/// </summary>
		public delegate void LevelLoadedDelegate(string level, bool wasLoaded);
		
		
		/// <summary>
		/// One pending async load per level name, with the callbacks it calls when the load
		/// completes; they are released when the operation is removed.
		/// </summary>
		private class LoadOperation
			{
			public string levelName;
			public AsyncOperation operation;
			
			public readonly List<LevelLoadedDelegate> callbacks = new List<LevelLoadedDelegate>();
			
			public LoadOperation() { }
			}
		
		
		public event Action<string> LoadStarted;
		public event Action<string, float> LoadProgressUpdate;
		public event Action<string> LoadComplete;
		
		
	
		private readonly List<LoadOperation> _loadOperations = new List<LoadOperation>();


	
		public SceneManager()
			{

			}

			
		protected override void OnDispose()
			{
			LoadStarted = null;
			LoadProgressUpdate = null;
			LoadComplete = null;
			}


		
		public bool LoadLevel(string levelName, LevelLoadedDelegate callback = null)
			{
			if(Debug.isDebugBuild && string.IsNullOrEmpty(levelName))
				{
				throw new ArgumentNullException("levelName");
				}
			
			// A request for a level that is already loading shares its operation: the callback is
			// appended and no second load starts, so every caller is notified when that load
			// completes.
			LoadOperation loadOP = _loadOperations.Find(match => match.levelName.Equals(levelName));
			
			
			if(loadOP != null)
				{
				if(callback != null)
					{
					loadOP.callbacks.Add(callback);
					}

				return true;
				}
			
			
			
			AsyncOperation op = Application.LoadLevelAsync(levelName);
			
			loadOP = new LoadOperation()
				{
				levelName = levelName,
				operation = op
				};


			if(LoadStarted != null)
				{
				LoadStarted(levelName);
				}
			
			if(callback != null)
				{
				loadOP.callbacks.Add(callback);
				}
			
			_loadOperations.Add(loadOP);
			
			return true;
			}
		
		public bool LoadLevelAdditive(string levelName, LevelLoadedDelegate callback = null)
			{
			if(Debug.isDebugBuild && string.IsNullOrEmpty(levelName))
				{
				throw new ArgumentNullException("levelName");
				}

			// Asking for the level that is already loaded calls the callback at once with false
			// and returns false without starting a load.
			if(levelName.Equals(Application.loadedLevelName))
				{
					//May not be on the proper level, but technically it loaded
				if(callback != null)
					{
					callback(levelName, false);
					}
				return false;
				}
			
			LoadOperation loadOP = _loadOperations.Find(match => match.levelName.Equals(levelName));
			
			
			if(loadOP != null)
				{
				if(callback != null)
					{
					loadOP.callbacks.Add(callback);
					}

				return true;
				}
			
			
			
			AsyncOperation op = Application.LoadLevelAdditiveAsync(levelName);
			
			loadOP = new LoadOperation()
				{
				levelName = levelName,
				operation = op
				};


			if(LoadStarted != null)
				{
				LoadStarted(levelName);
				}

			if(callback != null)
				{
				loadOP.callbacks.Add(callback);
				}
			
			_loadOperations.Add(loadOP);
			
			return true;
			}
		
		public bool LoadLevelsAdditive(string[] levelNames, LevelLoadedDelegate callback = null)
			{
			if(Debug.isDebugBuild && levelNames == null)
				{
				throw new ArgumentNullException("levelNames");
				}

			// All names are checked before any load begins. A single null or empty entry aborts
			// the whole batch and calls the callback once, with that entry and false.
			foreach(string level in levelNames)
				{
				if(string.IsNullOrEmpty(level))
					{
					if(callback != null)
						{
						callback(level, false);
						}
					return false;
					}
				}
			
			// Duplicates are dropped in first-seen order, so {A, B, A} loads A then B. The same
			// callback is attached to each load, so it runs once per level.
			List<string> uniqueLevelNames = new List<string>();
			
			foreach(var levelName in levelNames)
				{
				if(uniqueLevelNames.Contains(levelName))
					{
					continue;
					}
				uniqueLevelNames.Add(levelName);
				}
			
			
			for(int i = 0; i < uniqueLevelNames.Count; i++)
				{
				LoadLevelAdditive(uniqueLevelNames[i], callback);
				}
			
			return true;
			}
		
		protected override void OnUpdate(ref float deltaTime)
			{
			for(int i = 0; i < _loadOperations.Count; i++)
				{
				var loadOP = _loadOperations[i];
				
				if(LoadProgressUpdate != null)
					{
					LoadProgressUpdate(loadOP.levelName, loadOP.operation.progress);
					}
				

				if(Mathf.Approximately(loadOP.operation.progress, 1.0f))
					{
					for(int j = 0; j < loadOP.callbacks.Count; j++)
						{
						// A callback that throws is logged, so the others still run and the
						// operation is still removed.
						try
							{
							loadOP.callbacks[j](loadOP.levelName, true);
							}
						catch(Exception e)
							{
							Debug.LogException(e);
							}
						}
					
					if(LoadComplete != null)
						{
						LoadComplete(loadOP.levelName);
						}
					}
				}
			
			// Removal runs after the loop, so the index walk above never shifts; an operation
			// stays in the list until Unity sets isDone.
			_loadOperations.RemoveAll(match => match.operation.isDone);
			}
	}
}
