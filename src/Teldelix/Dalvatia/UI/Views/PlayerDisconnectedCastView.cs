/*
 * Animated view with no logic of its own; requests to enable or disable its input are ignored.
 */
using UnityEngine;
using Teldelix.Dalvatia.UI;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Views
{
    public class PlayerDisconnectedCastView : AnimatedView
    {
        public PlayerDisconnectedCastView()
        {

        }

        protected override void OnEnableInput(bool enable)
        {
            
        }
    }
}
