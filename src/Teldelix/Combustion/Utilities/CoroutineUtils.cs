using UnityEngine;
using System.Collections;
using System;

namespace Teldelix.Combustion.Utilities
{
	/// <summary>
	/// Lets code that is not a MonoBehaviour run coroutines on the shared hidden instance.
	/// </summary>
	public sealed class CoroutineUtils : SingletonMonoBehaviour<CoroutineUtils>
	{
		public Coroutine WaitAndCallMethod(Action<String> method, String param, float waitTime)
		{
			if (method != null)
			{
				// Returns null when method is null, so callers must null-check before stopping.
				return StartCoroutine(WaitAndCallMethod_Coroutine(method, param, waitTime));
			}

			return null;
		}

        public Coroutine WaitAndCallMethod<T>(Action<T> method, T param, float waitTime)
        {
            if (method != null)
            {
                return StartCoroutine(WaitAndCallMethod_Coroutine<T>(method, param, waitTime));
            }

            return null;
        }

		/// <summary>
		/// Starts a coroutine without having to start it on a MonoBehaviour
		/// </summary>
		/// <returns>A coroutine reference you can stop. NOTE: this is the actual coroutine, don't use a Coroutine reference here since that's actually not what was started.</returns>
		/// <param name="method">A function that returns true to be continued next frame, false to stope the loop on that method call</param>
		public IEnumerator StartNonBehaviour(Func<float, bool> method)
		{
            IEnumerator enumerator = null;
			if (method != null)
			{
				enumerator = StartNonBehaviourCoroutine(method);
                StartCoroutine(enumerator);
			}
            return enumerator;
		}

		/// <summary>
		/// Starts a coroutine without having to start it on a MonoBehaviour
		/// </summary>
		/// <returns>A coroutine reference you can stop. NOTE: this is the actual coroutine, don't use a Coroutine reference here since that's actually not what was started.</returns>
		/// <param name="method">A function that returns true to be continued next frame, false to stope the loop on that method call</param>
        public IEnumerator StartNonBehaviour<TParam>(Func<float, TParam, bool> method, TParam parameter)
		{
			IEnumerator enumerator = null;
			if (method != null)
			{
				enumerator = StartNonBehaviourCoroutine(method, parameter);
                StartCoroutine(enumerator);
			}
			return enumerator;
		}

        /// <summary>
        /// Stops the given enumerator
        /// </summary>
        /// <param name="enumerator">The enumerator to stop (NOTE: this is the actual coroutine, don't try to use a Coroutine reference since that's not what was started)</param>
        public void StopNonBehaviour(IEnumerator enumerator)
        {
            if(enumerator != null)
            {
                StopCoroutine(enumerator);
            }
        }

        public void StopNonBehaviour(Coroutine coroutine)
        {
            if(coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Hidden from the hierarchy and not saved with the scene.
        /// </summary>
        protected override void OnBehaviourAwake()
        {
            gameObject.hideFlags = HideFlags.HideAndDontSave;
        }

        #region private methods

        private IEnumerator StartNonBehaviourCoroutine(Func<float, bool> method)
        {
            // The delegate receives the frame delta and runs once per frame until it returns
            // false; it runs once right away on start.
            while (method(Time.deltaTime))
            {
                yield return null;
            }
        }

        private IEnumerator StartNonBehaviourCoroutine<TParam>(Func<float, TParam, bool> method, TParam parameter)
        {
            while (method(Time.deltaTime, parameter))
            {
                yield return null;
            }
        }

        private IEnumerator WaitAndCallMethod_Coroutine(Action<String> method, String param, float waitTime)
        {
            // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the call never happens.
            yield return new WaitForSeconds(waitTime);
            if(method != null)
            {
                method(param);
            }
        }

        private IEnumerator WaitAndCallMethod_Coroutine<T>(Action<T> method, T param, float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            if(method != null)
            {
                method(param);
            }
        }
        #endregion

    }
}
