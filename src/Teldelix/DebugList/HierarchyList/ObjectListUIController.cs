/*
 * Builds a UI list of scene objects as nested rows. Initialize starts LoadItems, which gathers
 * active Transforms plus objects switched off through the list, skips roots that carry UI, camera
 * or list components, and adds a row per root; AddChildren then recurses through children with
 * group rows. Both coroutines share a counter and yield a frame every few rows, and
 * FinishedLoading fires after the last row. Row toggles keep the inactive list current, and
 * disabling the controller destroys all rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Teldelix.DebugList.HierarchyList
{
  public class ObjectListUIController : MonoBehaviour
  {
    /// <summary>
    /// The shared counter yields when it exceeds this, i.e. after every sixth row: counts 1 to 6,
    /// then 6 &gt; 5 resets it to 0 and yields.
    /// </summary>
    private const int CHUNK_SIZE = 5;

    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private GameObject _itemPrefab;
    [SerializeField]
    private GameObject _groupPrefab;

    public event Action FinishedLoading;

    private List<ObjectListComponent> _items;
    /// <summary>
    /// FindObjectsOfType only finds active objects, so objects switched off through the list are
    /// kept here and added back on the next load.
    /// </summary>
    private List<Transform> _inactiveObjects;
    private int _chunkProgress = 0;

    #region Monobehaviour Functions

    void Awake()
    {
      _items = new List<ObjectListComponent>();

      _inactiveObjects = new List<Transform>();
    }

    void Start()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
      foreach (var item in _items)
      {
        Delete(item);
      }
    }

    void OnDestroy()
    {
    }

    #endregion

    #region Public Functions
    public void Initialize()
    {
      StartCoroutine(LoadItems());
      _chunkProgress = 0;
    }
    #endregion

    #region Private Functions

    private IEnumerator LoadItems()
    {
      List<Transform> gos = new List<Transform>(FindObjectsOfType<Transform>());
      if (_inactiveObjects.Count != 0)
      {
        // Drops entries whose objects were destroyed since they were recorded.
        _inactiveObjects.RemoveAll(t => t == null);
        gos.AddRange(_inactiveObjects);
      }
      
      foreach (var go in gos)
      {
        if (go.gameObject.GetComponent<Canvas>() != null)
          continue;

        if (go.gameObject.GetComponent<EventSystem>() != null)
          continue;

        if (go.gameObject.GetComponent<ObjectListUIController>() != null)
          continue;

        if (go.gameObject.GetComponent<ObjectListHelper>() != null)
          continue;

        if (go.gameObject.GetComponent<Camera>() != null)
          continue;


        // Only root objects get rows here; children come through AddChildren, so the component
        // filters above apply only to roots.
        if (go.parent == null)
        {
          GameObject obj = Instantiate(go.childCount == 0 ? _itemPrefab : _groupPrefab);
          obj.transform.SetParent(_content, false);

          ObjectListComponent objcmpt = obj.GetComponent<ObjectListComponent>();
          objcmpt.GO = go.gameObject;
          objcmpt.Parent = null;
          objcmpt.OnItemToggled += OnItemToggled;
          _items.Add(objcmpt);

          _chunkProgress++;
          if (_chunkProgress > CHUNK_SIZE)
          {
            _chunkProgress = 0;
            yield return null;
          }

          if (go.childCount != 0)
          {
            // Objects with children got the group prefab, whose component must be an
            // ObjectListGroup for this cast.
            var objgrp = (ObjectListGroup)objcmpt;
            // Waits for the whole subtree so rows keep hierarchy order.
            yield return StartCoroutine(AddChildren(go, objgrp));
          }
        }
      }

      if (FinishedLoading != null)
        FinishedLoading();
    }

    private IEnumerator AddChildren(Transform current, ObjectListGroup group)
    {
      foreach (Transform trans in current)
      {
        GameObject go = Instantiate(trans.childCount == 0 ? _itemPrefab : _groupPrefab);
        go.transform.SetParent(group.ContentTransform, false);

        ObjectListComponent objcmpt = go.GetComponent<ObjectListComponent>();
        objcmpt.GO = trans.gameObject;
        objcmpt.Parent = group;
        objcmpt.OnItemToggled += OnItemToggled;
        group.AddItem(objcmpt);

        _chunkProgress++;
        if (_chunkProgress > CHUNK_SIZE)
        {
          _chunkProgress = 0;
          yield return null;
        }


        if (trans.childCount != 0)
        {
          var objgrp = (ObjectListGroup)objcmpt;
          yield return StartCoroutine(AddChildren(trans, objgrp));
        }

        // Each child row is deactivated once its own subtree is built.
        go.SetActive(false);
      }
    }

    /// <summary>
    /// Records objects switched off through a row so they survive the next LoadItems, and drops
    /// them when switched back on.
    /// </summary>
    private void OnItemToggled(GameObject item, bool active)
    {
      if (active)
      {
        _inactiveObjects.Remove(item.transform);
      }
      else
      {
        _inactiveObjects.Add(item.transform);
      }
    }

    /// <summary>
    /// Deletes nested group items depth first, then unsubscribes and destroys the row.
    /// </summary>
    private void Delete(ObjectListComponent item)
    {
      if (item == null) return;

      var objgrp = item.gameObject.GetComponent<ObjectListGroup>();

      if (objgrp != null)
      {
        foreach (var obj in objgrp.Items)
        {
          Delete(obj);
        }
      }

      item.OnItemToggled -= OnItemToggled;
      Destroy(item.gameObject);
    }

    #endregion
  }
}
