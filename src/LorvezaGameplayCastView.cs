/*
 * Maps player GUIDs onto passport container RectTransforms by list position, first filling four
 * random GUIDs when none are assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LorvezaGameplayCastView : MonoBehaviour 
{
  public List<Guid> _playerGUIDs;

  [SerializeField]
  private List<RectTransform> _passportContainers;

  void Awake()
  {
  }

  public List<Guid> GetPlayerGUIDs()
  {
    // Fills four fresh GUIDs only when the list is null; an assigned empty list stays empty.
    if (_playerGUIDs == null) {
      _playerGUIDs = new List<Guid>();
      _playerGUIDs.Add(Guid.NewGuid());
      _playerGUIDs.Add(Guid.NewGuid());
      _playerGUIDs.Add(Guid.NewGuid());
      _playerGUIDs.Add(Guid.NewGuid());
    }
    return _playerGUIDs;
  }

  public Dictionary<Guid, RectTransform> GetPlayerPositions()
  {
    Dictionary<Guid, RectTransform> positions = new Dictionary<Guid, RectTransform>();
    List<Guid> players = GetPlayerGUIDs();
    int i = 0;
    foreach (Guid playerGUID in players) {
      // The i-th GUID pairs with the i-th container, so there must be at least as many containers
      // as players, and a repeated GUID makes Add throw.
      RectTransform playerView = _passportContainers[i];
      positions.Add(playerGUID, playerView);
      ++i;
    }
    return positions;
  }
}
