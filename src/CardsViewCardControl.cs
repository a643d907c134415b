/*
 * Wraps a selectable card slot in a card list: it holds the card's id, exposes its container and
 * select button, and fades the slot through a CanvasGroup.
 */
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using UnityEngine;
using UnityEngine.UI;

public class CardsViewCardControl : MonoBehaviour
{
#region private fields

    [SerializeField] private RectTransform _cardContainer;
    [SerializeField] private Button _selectButton;
    [SerializeField] private CanvasGroup _alphaControl;

    /// <summary>
    /// -1 until a card is assigned through CardID.
    /// </summary>
    private int _cardId = -1;

    private bool _playable = true;

#endregion

#region properties

    public int CardID
    {
        get { return _cardId; }
        set { _cardId = value; }
    }

    public bool Playable
    {
        get { return _playable; }
        // Keeps the button in step with the flag; the initial true is not pushed to the button
        // until this setter runs.
        set
        {
            _playable = value;
            SelectButton.interactable = _playable;
        }
    }
    public RectTransform CardContainer
    {
        get { return _cardContainer; }
    }

    public Button SelectButton
    {
        get { return _selectButton; }
    }

    public float Alpha
    {
        set { _alphaControl.alpha = value; }
    }
 
#endregion
}
