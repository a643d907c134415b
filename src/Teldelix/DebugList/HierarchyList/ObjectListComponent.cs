/*
 * One row of the debug object list, bound to a scene GameObject. Setting GO shows the object's
 * name, sets the toggle and tints the overlay. Flipping the toggle activates or deactivates that
 * object and raises OnItemToggled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Teldelix.DebugList.HierarchyList
{
    public class ObjectListComponent : MonoBehaviour
    {

        public event Action<GameObject, bool> OnItemToggled;
        public GameObject GO
        {
            get { return go; }
            set
            {
                go = value;
                if (gameObject != null)
                {
                    gameObject.GetComponentInChildren<Text>().text = value.name;
                }
                // Setting isOn can fire onValueChanged once Start has added the listener, which
                // then re-applies the same active state to GO.
                _activateToggle.isOn = value.activeSelf;
                _overlay.color = (value.activeSelf) ? _activeColor : _inactiveColor;
            }
        }
        public ObjectListGroup Parent { get; set; }

        [SerializeField]
        private Color _activeColor = Color.white;
        [SerializeField]
        private Color _inactiveColor = Color.white;

        [SerializeField]
        private Toggle _activateToggle;
        [SerializeField]
        private Image _overlay;

        private GameObject go;

        protected virtual void Start()
        {
            _activateToggle.onValueChanged.AddListener(OnActivateToggle);
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        private void OnActivateToggle(bool newState)
        {
            if (GO != null)
            {
                GO.SetActive(newState);
                if (OnItemToggled != null)
                {
                    OnItemToggled(GO, newState);
                }
                _overlay.color = (newState) ? _activeColor : _inactiveColor;
            }
            else
            {
                // GO reads as null here, including after the tracked object was destroyed, because
                // Unity's null check covers destroyed objects. The row therefore removes itself
                // from its group and destroys itself.
                if (Parent != null)
                {
                    Parent.RemoveItem(this);
                }
                Destroy(gameObject);
            }
        }
    }
}
