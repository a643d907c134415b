/*
 * A leaf row of the object list; its overrides only call the base methods or do nothing.
 */
using UnityEngine;

namespace Teldelix.DebugList.HierarchyList
{
    public class ObjectListItem : ObjectListComponent
    {

        protected override void Start()
        {
			base.Start ();
        }

        protected override void Update()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

    }
}
