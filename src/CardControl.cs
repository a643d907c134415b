/*
 * Drives one card's UI: ShowCard switches between the front and back of two card styles,
 * InitializeData fills the title, subtitle and description from localization keys, and
 * ShowPlayerInfo/HidePlayerInfo toggle a banner with the player's token and an action line. The
 * string properties write straight through to their Text components, so a value shows as soon as
 * it is set, and reading returns the displayed text. The calls do not depend on each other; a
 * caller typically sets the data, then picks the view.
 */
using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Gameplay.Cards;
using UnityEngine;
using UnityEngine.UI;

public class CardControl : MonoBehaviour {
	#region private fields

    [SerializeField] private GameObject _front;
    [SerializeField] private GameObject _back;
    [SerializeField] private GameObject _dalvatiaFront;
    [SerializeField] private GameObject _chanceFront;
    [SerializeField] private GameObject _dalvatiaBack;
    [SerializeField] private GameObject _chanceBack;
    [SerializeField] private GameObject _playerInfoContainer;
    [SerializeField] private Image _tokenImage;
    [SerializeField] private Text _playerActionText;
    [SerializeField] private Text _cardNameText;
    [SerializeField] private Text _subtitleText;
    [SerializeField] private Text _cardDescriptionText;
    /// <summary>
    /// Sprites indexed by a player's tokenIndex; the list order must match the token numbering,
    /// e.g. tokenIndex 2 shows the third sprite.
    /// </summary>
    [SerializeField] private List<Sprite> _tokenOrder = new List<Sprite>();

	#endregion

	#region properties

    public string PlayerText
    {
	    get { return _playerActionText.text; }
	    set { _playerActionText.text = value; }
    }

    public string CardName
    {
	    get { return _cardNameText.text; }
	    set { _cardNameText.text = value; }
    }

    public string Subitle
    {
	    get { return _subtitleText.text; }
	    set { _subtitleText.text = value; }
    }

    public string Description
    {
	    get { return _cardDescriptionText.text; }
	    set { _cardDescriptionText.text = value; }
    }

    public bool PlayerInfoVisible
    {
        get { return _playerInfoContainer.activeSelf; }
        set { _playerInfoContainer.SetActive(value); }
    }

    /// <summary>
    /// Write-only: there is no getter, so the current sprite can only be read from the Image
    /// itself.
    /// </summary>
    public Sprite TokenImage
    {
        set { _tokenImage.sprite = value; }
    }

    #endregion

	#region public methods

    /// <summary>
    /// Every case sets all six objects explicitly, so the result never depends on the previous
    /// view; a value not covered by the four cases leaves the card as it was.
    /// </summary>
    public void ShowCard(CardView cardView)
    {
        switch (cardView)
        {
            case CardView.FRONT_DALVATIA:
                _front.SetActive(true);
                _back.SetActive(false);
                _dalvatiaFront.SetActive(true);
                _chanceFront.SetActive(false);
                _dalvatiaBack.SetActive(false);
                _chanceBack.SetActive(false);
                break;
            case CardView.BACK_DALVATIA:
                _front.SetActive(false);
                _back.SetActive(true);
                _dalvatiaFront.SetActive(false);
                _chanceFront.SetActive(false);
                _dalvatiaBack.SetActive(true);
                _chanceBack.SetActive(false);
                break;
            case CardView.FRONT_CHANCE:
                _front.SetActive(true);
                _back.SetActive(false);
                _dalvatiaFront.SetActive(false);
                _chanceFront.SetActive(true);
                _dalvatiaBack.SetActive(false);
                _chanceBack.SetActive(false);
                break;
            case CardView.BACK_CHANCE:
                _front.SetActive(false);
                _back.SetActive(true);
                _dalvatiaFront.SetActive(false);
                _chanceFront.SetActive(false);
                _dalvatiaBack.SetActive(false);
                _chanceBack.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Only the three card texts are touched; the player banner and the visible face are left to
    /// ShowPlayerInfo and ShowCard.
    /// </summary>
    public void InitializeData(Card card)
    {
        CardName = LocalizationService.GetText(card.TitleKey);
        Subitle = LocalizationService.GetText(card.SubtitleKey);
        Description = LocalizationService.GetText(card.DescriptionKey);
    }

    /// <summary>
    /// Shows the player container before filling it. A tokenIndex beyond _tokenOrder throws, and
    /// card types other than Chance or Dalvatia leave the previous text in place.
    /// </summary>
    public void ShowPlayerInfo(Card card, Player player)
    {
        PlayerInfoVisible = true;
        TokenImage = _tokenOrder[player.tokenIndex];
        switch (card.CardType)
        {
            case Card.eCardType.Chance:
                // The player's name replaces the PLAYER_NAME token, then the result is read back
                // through PlayerText and upper-cased, so the label is written twice.
                PlayerText = LocalizationService.GetText(LocaleStringNames.CHANCECARD_LANDEDON, new Token("PLAYER_NAME", player.name));
                PlayerText = PlayerText.ToUpper();
                break;
            case Card.eCardType.Dalvatia:
                // Same pattern as the Chance case, with the Dalvatia-card message.
                PlayerText = LocalizationService.GetText(LocaleStringNames.DALVATIACARD_PLAYED, new Token("PLAYER_NAME", player.name));
                PlayerText = PlayerText.ToUpper();
                break;
        }
    }

    /// <summary>
    /// Only hides the container; the token and text stay set and reappear unchanged if
    /// PlayerInfoVisible is set true again.
    /// </summary>
    public void HidePlayerInfo()
    {
        PlayerInfoVisible = false;
    }

	#endregion
}
