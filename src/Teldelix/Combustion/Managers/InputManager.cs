using System;
using System.Collections.Generic;
using Teldelix.Combustion.Input;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Combustion.Managers
{
    public sealed class InputManager : BaseManager
    {
        /// <summary>
        /// The list of all input processors.
        /// </summary>
        private readonly List<InputProcessor> _processors = new List<InputProcessor>();

        /// <summary>
        /// Maintains a Set of all Types that have been added to the local queue of InputProcessors.
        /// We'll use the type to determine whether or not the InputProcessor has been added.
        /// </summary>
        private readonly HashSet<int> _registeredTypes = new HashSet<int>(new GenericEqualityComparer<int>());

        /// <summary>
        /// When the system encounters an input processor that has been disposed, this is set to true during (not after) the OnUpdate method.
        /// </summary>
        private bool _removeDisposedProcessors;
        
        public InputManager() { }

        #region BaseManager Overrides
        
        protected override void OnDispose() { }
 
        /// <summary>
        /// Called during the update phase of the application.
        /// </summary>
        protected override void OnUpdate(ref float deltaTime)
        {
            InputProcessor processor;

            // Pre processing step.
            for (int i = 0; i < _processors.Count; i++)
            {
                processor = _processors[i];

                // A disposed processor is skipped and flagged here rather than removed, because
                // removing it would shift indexes during the loop.
                if (processor.IsDisposed)
                {
                    _removeDisposedProcessors = true;
                    continue;
                }

                if (!processor.IsPaused)
                    processor.PreProcess();
            }

       
            for (int i = 0; i < _processors.Count; i++)
            {
                processor = _processors[i];

                if (processor.IsDisposed || processor.IsPaused)
                    continue;

                // A processor runs only when it is not disposed, not paused, supported, and wants
                // this frame. Paused processors skip both phases.
                if (processor.IsSupported() && processor.ShouldProcessThisFrame())
                {
                    processor.Process();
                }
            }
        }

        protected override void OnLateUpdate(ref float deltaTime)
        {
            // Remove disposed processors from the _registeredTypes set and the _processors list
            if (_removeDisposedProcessors)
            {
                // Type keys are cleared before the list is pruned, because the disposed instances
                // are needed to read their types.
                for (int i = 0; i < _processors.Count; i++)
                {
                    if (!_processors[i].IsDisposed)
                        continue;

                    Type type = _processors[i].GetType();

                    // Releasing the type's key lets the same processor type be registered again
                    // later.
                    _registeredTypes.Remove(type.GetHashCode());
                }

                // Removal happens once per frame in late update, after all Process calls for the
                // frame are done.
                _processors.RemoveAll(processor => processor.IsDisposed);
                _removeDisposedProcessors = false;
            }
        }
        #endregion

        /// <summary>
        /// Determines whether or not the current execution context contains an InputProcessor [may be instantiated or disposed].
        /// </summary>
        /// <param name="type">The type of input processor to query the container for.</param>
        /// <returns>Returns whether or not the context contains an instance of the InputProcessor requested [instantiated or disposed]</returns>
        /// <exception cref=" System.ArgumentNullException">The 'type' parameter is null.</exception>
        public bool ContainsProcessor( Type type )
        {
            // The query uses the type's key only, so a processor that is disposed but not yet
            // pruned still counts as contained.
            if( type == null )
                throw new ArgumentNullException("type");

            return _registeredTypes.Contains(type.GetHashCode());
        }

        /// <summary>
        /// Determines whether or not the current execution context contains an InputProcessor [may be instantiated or disposed].
        /// </summary>
        /// <typeparam name="TProcessor">The input processor type to query.</typeparam>
        /// <returns>Returns whether or not the context contains an instance of the InputProcessor requested.</returns>
        public bool ContainsProcessor<TProcessor>() where TProcessor : InputProcessor
        {
            Type type = typeof(TProcessor);
            return ContainsProcessor(type);
        }

        /// <summary>
        /// Adds an instance of the given <see cref="InputProcessor"/> type to the local queue.
        /// If the <see cref="InputProcessor"/> type was already added, returns null.
        /// </summary>
        /// <typeparam name="TProcessor">The type of <see cref="InputProcessor"/> to add.</typeparam>
        /// <returns>The newly added <see cref="InputProcessor"/> or null if a processor of that type already exists.</returns>
        public TProcessor RegisterProcessor<TProcessor>() where TProcessor : InputProcessor, new()
        {
            Type type = typeof(TProcessor);

            // Registering a type that is already present returns null instead of replacing the
            // existing processor.
            if( _registeredTypes.Contains(type.GetHashCode()) )
                return null;

            _registeredTypes.Add(type.GetHashCode());
            // The processor is appended, so it runs after every processor registered before it.
            var processor = new TProcessor();
            _processors.Add(processor);
            
            return processor;
        }

        /// <summary>
        /// Returns an instance of the given <see cref="InputProcessor"/> type if it has been added to the queue.
        /// If the input processor <see cref="Type"/> has not been added returns null.
        /// </summary>
        /// <typeparam name="TProcessor">The type of <see cref="InputProcessor"/> to get.</typeparam>
        /// <returns>
        /// The <see cref="InputProcessor"/> requested or null if a processor of that type 
        /// has not been added.
        /// </returns>
        public TProcessor GetProcessor<TProcessor>() where TProcessor : InputProcessor
        {
            if (!ContainsProcessor<TProcessor>())
                return null;

            // The match uses "is", so the first processor in the list that is TProcessor or
            // derives from it is returned.
            return _processors.Find(match => match is TProcessor) as TProcessor;
        }

        /// <summary>
        /// Disposes the specified <see cref="InputProcessor"/> instance and removes it from the queue.
        /// </summary>
        /// <typeparam name="TProcessor">The type of <see cref="InputProcessor"/> to remove.</typeparam>
        /// <returns>True if the removal was successful, false otherwise.</returns>
        public bool RemoveProcessor<TProcessor>() where TProcessor : InputProcessor
        {
            Type type = typeof(TProcessor);

            if( !_registeredTypes.Contains(type.GetHashCode()) )
                return false;

            // Unlike GetProcessor, this lookup needs an exact type match.
            InputProcessor processor = _processors.Find(p => p.GetType() == type);
            // The processor is disposed and removed right away rather than deferred to
            // OnLateUpdate. Calling this from inside a processor's Process can shift the list that
            // OnUpdate is iterating.
            processor.Dispose();
            _processors.Remove(processor);

            // The result reflects the key removal, which is true here because the key was present
            // just above.
            return _registeredTypes.Remove(type.GetHashCode());
        }
    }
}
