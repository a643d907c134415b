/*
 * A list row that also holds child rows. AddItem and RemoveItem maintain the list that the
 * collapse button shows or hides, and the button's label reflects the current state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Teldelix.DebugList.HierarchyList
{
    public class ObjectListGroup : ObjectListComponent
    {

        public List<ObjectListComponent> Items { get { return _items; } }
        public Transform ContentTransform { get { return _content; } }

        [SerializeField]
        private Button _collapseButton;
        [SerializeField]
        private Transform _content;

        private List<ObjectListComponent> _items;
        /// <summary>
        /// Starts true, so the first click shows the items; each later click alternates between
        /// hiding and showing them.
        /// </summary>
        private bool _isCollapsed = true;

        protected void Awake()
        {
            _items = new List<ObjectListComponent>();
        }

        protected override void Start()
        {
            base.Start();
            _collapseButton.onClick.AddListener(CollapseClicked);
        }

        protected override void Update()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _collapseButton.onClick.RemoveListener(CollapseClicked);
        }

        public void AddItem(ObjectListComponent item)
        {
            _items.Add(item);
        }

        public void RemoveItem(ObjectListComponent item)
        {
            _items.Remove(item);
        }

        private void CollapseClicked()
        {
            foreach (ObjectListComponent item in _items)
            {
                // Skips an entry that is this group's own GameObject, so collapsing never
                // deactivates the group itself.
                if (item.gameObject.GetInstanceID() != gameObject.GetInstanceID())
                {
                    item.gameObject.SetActive(_isCollapsed);
                }
            }
            // The label matches the state just applied: v after showing, < after hiding.
            _collapseButton.GetComponentInChildren<Text>().text = (_isCollapsed) ? "v" : "<";
            _isCollapsed = !_isCollapsed;
        }
    }
}
