/*
 * Animated view that keeps the base view's wake-up behaviour and ignores input enable changes.
 */
using UnityEngine;
using Teldelix.Dalvatia.UI;
using UnityEngine.UI;

public class LoadingCastView : AnimatedView
{
    protected override void OnViewAwake()
    {
        base.OnViewAwake();
    }

    protected override void OnEnableInput(bool enable)
    {

    }
}
