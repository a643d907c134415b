/*
 * A castable view with no behaviour of its own: each lifecycle and input override only calls the
 * base, so everything it does comes from CastableView.
 */
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Collections;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Dalvatia.UI;

public class LoadingView : CastableView
{
    #region Initialization
    protected override void OnViewAwake()
    {
        base.OnViewAwake();
    }
    protected override void OnViewStart()
    {
        base.OnViewStart();
    }
    protected override void OnViewDestroy()
    {
        base.OnViewDestroy();
    }
    protected override void OnEnableInput(bool enable)
    {
        base.OnEnableInput(enable);
    }
    #endregion
}
