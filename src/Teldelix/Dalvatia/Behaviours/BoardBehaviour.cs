/*
 * Indexes the serialized spaces by their id in Awake and forwards player placement, parking,
 * removal and parking checks to the space with the given id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Dalvatia.Behaviours
{
  public class BoardBehaviour : MonoBehaviour
  {
    [SerializeField]
    private List<SpaceBehaviour> _spaces 
      = new List<SpaceBehaviour>();

    /// <summary>
    /// Built in Awake, where a repeated id makes Add throw; every method below uses the indexer, so
    /// an unknown id throws KeyNotFoundException.
    /// </summary>
    [NonSerialized]
    private readonly IDictionary<int, SpaceBehaviour> _spacesMap 
      = new Dictionary<int, SpaceBehaviour>();

    public IDictionary<int, SpaceBehaviour> Spaces
    {
      get { return _spacesMap; }
    }
    
    private void Awake()
    {
      for (int i = 0; i < _spaces.Count; i++)
      {
        _spacesMap.Add(_spaces[i].id, _spaces[i]);
      }
    }

    public SpaceBehaviour GetSpaceById(int id)
    {
      return _spacesMap[id];
    }

    public void PlacePlayer(int id, Guid player)
    {
      _spacesMap[id].PlacePlayer(player);
    }

    public void PlacePlayer(int id, Guid player, TokenSpot spot)
    {
      _spacesMap[id].PlacePlayer(player, spot);
    }

    public void ParkPlacedPlayer(int id) 
    {
      _spacesMap[id].ParkPlacedPlayer();
    }

    public void RemovePlayer(int id, Guid player)
    {
      _spacesMap[id].RemovePlayer(player);
    }

    public bool ParkingAvailable(int id)
    {
      // GetFreeParkingSpot gives -1 when no spot is free.
      if (_spacesMap[id].GetFreeParkingSpot() == -1) {
        return false;
      }
      return true;
    }
  }
}
