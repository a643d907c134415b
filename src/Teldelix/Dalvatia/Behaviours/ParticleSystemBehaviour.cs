/*
 * Stops a particle system emitting while its renderer is off screen and resumes when it is seen
 * again, disabling itself in Awake if no ParticleSystem is found.
 */
using UnityEngine;

namespace Teldelix.Dalvatia.Behaviours
{
  /// <summary>
  /// Simple behaviour to turn off Particle System Emission when no one is viewing.
  /// </summary>
  [RequireComponent(typeof(ParticleSystem))]
  public sealed class ParticleSystemBehaviour : MonoBehaviour
  {
    #region Private Variables / Inspector
    private ParticleSystem _particleSystem;
    #endregion

    #region Monobehaviour functions
    private void Awake()
    {
      _particleSystem = GetComponent<ParticleSystem>();

      if (_particleSystem == null)
      {
        enabled = false;
      }
    }

    private void OnBecameVisible()
    {
      // Emission changes only while the object is active in the hierarchy.
      if (gameObject.activeInHierarchy)
      {
        _particleSystem.enableEmission = true;
      }
    }

    private void OnBecameInvisible()
    {
      if (gameObject.activeInHierarchy)
      {
        _particleSystem.enableEmission = false;
      }
    }
    #endregion
  }
}
