/*
 * Sets up the debug object list at runtime. The first instance builds its own overlay canvas, an
 * event system if the scene has none, a toggle and a hidden list controller. Turning the toggle on
 * shows the list and calls the controller's Initialize, with the list at the scene root until its
 * FinishedLoading event returns it to the canvas. OnDestroy removes only objects this instance
 * created.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Teldelix.DebugList.HierarchyList
{
    public class ObjectListHelper : MonoBehaviour
    {

        [SerializeField]
        private GameObject _objectListTogglePrefab;
        [SerializeField]
        private GameObject _objectListPrefab;
        private Toggle _objectListToggleInstance;
        private ObjectListUIController _objectListInstance;

        private GameObject _createdCanvas;
        private GameObject _createdEventSystem;

        /// <summary>
        /// Set by the first instance to run Start; any later instance destroys itself there.
        /// </summary>
        private static ObjectListHelper instance = null;

        private void Start()
        {
            if (instance == null)
            {
                instance = this;
                Canvas canvas = null;
                CanvasScaler scaler = null;
                _createdCanvas = new GameObject();
                _createdCanvas.name = "ObjectListCanvas";
                canvas = _createdCanvas.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                scaler = _createdCanvas.AddComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                // A value of 0.5 weighs screen width and height equally when scaling against the
                // reference resolution.
                scaler.matchWidthOrHeight = 0.5f;
                _createdCanvas.AddComponent<GraphicRaycaster>();

                // An event system is created only when none exists. Otherwise _createdEventSystem
                // stays null and OnDestroy leaves the existing one alone.
                if (FindObjectOfType<EventSystem>() == null)
                {
                    _createdEventSystem = new GameObject();
                    _createdEventSystem.name = "ObjectListEventSystem";
                    _createdEventSystem.AddComponent<EventSystem>();
                    _createdEventSystem.AddComponent<StandaloneInputModule>();
                    _createdEventSystem.AddComponent<TouchInputModule>();
                }

                _objectListToggleInstance = Instantiate(_objectListTogglePrefab).GetComponent<Toggle>();
                // Starts off, matching the list controller, which is deactivated below.
                _objectListToggleInstance.isOn = false;
                _objectListToggleInstance.transform.SetParent(canvas.transform, false);
                _objectListToggleInstance.onValueChanged.AddListener(OnObjectListToggle);

                _objectListInstance = Instantiate(_objectListPrefab).GetComponent<ObjectListUIController>();
                _objectListInstance.gameObject.SetActive(false);
                _objectListInstance.transform.SetParent(canvas.transform, false);
            } else {
                Debug.LogWarning("Destroying duplicate of ObjectListHelper");
                // Destroying at once runs OnDestroy for the duplicate, whose fields are all still
                // null, so nothing owned by the first instance is touched.
                DestroyImmediate(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (_objectListToggleInstance != null)
            {
                _objectListToggleInstance.onValueChanged.RemoveListener(OnObjectListToggle);
                Destroy(_objectListToggleInstance.gameObject);
                _objectListToggleInstance = null;
            }
            if (_objectListInstance != null)
            {
                Destroy(_objectListInstance.gameObject);
                _objectListInstance = null;
            }
            if (_createdCanvas != null)
            {
                Destroy(_createdCanvas);
                _createdCanvas = null;
            }
            if (_createdEventSystem != null)
            {
                Destroy(_createdEventSystem);
                _createdEventSystem = null;
            }
        }

        private void OnObjectListToggle(bool active)
        {
            if (_objectListInstance != null)
            {
                // Turning the toggle off only deactivates the list; Initialize runs again only
                // when it is turned back on.
                _objectListInstance.gameObject.SetActive(active);
                if (active)
                {
                    _objectListInstance.FinishedLoading += OnFinishedLoading;
                    // Detached from the canvas while loading; OnFinishedLoading puts it back under
                    // _createdCanvas.
                    _objectListInstance.transform.SetParent(null, false);
                    _objectListInstance.Initialize();
                }
            }
        }

        private void OnFinishedLoading()
        {
            _objectListInstance.transform.SetParent(_createdCanvas.transform, false);
            // The handler removes itself, so each turn-on subscribes it anew.
            _objectListInstance.FinishedLoading -= OnFinishedLoading;
        }
    }
}
