/*
 * Drives a passport stamp's UI object: it maps StampAnimation values to Animator triggers and
 * places the stamp in a tray at an anchored position. For a new stamp, PlaceStamp waits one frame,
 * shows the stamp at double size under the passport and plays the out animation. When
 * OnAnimationComplete is next called, the handler unsubscribes, moves the stamp into the tray,
 * plays the stamp sound and the placed animation. Both paths read the passport, tray and
 * coordinates that PlaceStamp stores first.
 */
using Teldelix.Dalvatia.Defines;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Teldelix.Dalvatia;
using Teldelix.Combustion.Utilities;

public class StampBehaviour : MonoBehaviour, ICanvasRaycastFilter
{
    public int id;
    public PassportDefines.eStampSize size;
    public Animator animator;

    private Transform _poassport;
    private Transform _tray;

    private float _x;
    private float _y;
    private int _triggerIdle;
    private int _triggerOut;
    private int _triggerPlaced;
    private int _triggerMain;

    public event Action<StampAnimation> AnimationComplete;

    private void Awake()
    {
        // Trigger ids are hashed once. The names must match the triggers in the animator
        // controller.
        _triggerIdle = Animator.StringToHash("Idle");
        _triggerOut = Animator.StringToHash("AnimationOut");
        _triggerPlaced = Animator.StringToHash("StampPlaced");
        _triggerMain = Animator.StringToHash("MainStampAnimation");
    }

    /// <summary>
    /// Any value outside the four cases sets no trigger.
    /// </summary>
    public void PlayAnimation(StampAnimation animation)
    {
        switch (animation)
        {
            case StampAnimation.IDLE:
                this.animator.SetTrigger(_triggerIdle);
                break;
            case StampAnimation.OUT:
                this.animator.SetTrigger(_triggerOut);
                break;
            case StampAnimation.PLACED:
                this.animator.SetTrigger(_triggerPlaced);
                break;
            case StampAnimation.MAIN:
                this.animator.SetTrigger(_triggerMain);
                break;
            default:
                break;
        }
    }

    public void PlaceStamp(Transform passport, Transform tray, float posX, float posY, bool newStamp = false)
    {
        this._poassport = passport;
        this._tray = tray;
        this._x = posX;
        this._y = posY;

        if (newStamp)
        {
            StartCoroutine(PlayNewPassportStampAnimation());
        }
        else
        {
            InternalPlaceStamp();
        }
    }

    private IEnumerator PlayNewPassportStampAnimation()
    {
        // wait for a frame so the stamp has a chance to finish its' layout
        yield return null;

        // The stamp is first shown at double size at the passport's origin. InternalPlaceStamp
        // later resets it to unit scale in the tray.
        transform.SetParent(_poassport);
        transform.localPosition = Vector3.zero;
        transform.localScale = new Vector3(2, 2, 1);
        transform.localRotation = Quaternion.identity;

        PlayAnimation(StampAnimation.OUT);
        // The handler ignores its argument, so it runs on the next animation completion reported,
        // whatever that animation is.
        AnimationComplete += OnNewStampAnimationComplete;
    }

    /// <summary>
    /// The cast assumes the stamp has a RectTransform. z is zeroed afterwards so the reparented
    /// stamp sits flat in the tray's plane.
    /// </summary>
    private void InternalPlaceStamp()
    {
        transform.SetParent(_tray);
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        (transform as RectTransform).anchoredPosition = new Vector2(_x, _y);
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
    }

    /// <summary>
    /// Unsubscribing first stops the PLACED animation's own completion from running this handler
    /// again.
    /// </summary>
    private void OnNewStampAnimationComplete(StampAnimation animation)
    {
        AnimationComplete -= OnNewStampAnimationComplete;

        InternalPlaceStamp();

        SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Stamp_Appear, GameDefines.Audio.Channels.GameplaySfxChannel);
        PlayAnimation(StampAnimation.PLACED);
    }

    public void OnAnimationComplete(StampAnimation animation)
    {
        if (AnimationComplete != null)
        {
            AnimationComplete(animation);
        }
    }

    /// <summary>
    /// Returning false for every point means UI raycasts never hit the stamp.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
