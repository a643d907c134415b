/*
 * Describes one card as edited in the inspector. Its action value doubles as its numeric id and
 * decides whether it is a Chance or a Dalvatia card. Flags, a count and a value are read by the
 * code that builds decks and resolves cards. Localization keys are built from the enum member's
 * name. All state lives in serialized fields and is exposed read-only.
 */
using System;
using UnityEngine;

namespace Teldelix.Dalvatia.Gameplay.Cards
{
	[Serializable]
	public class Card
	{
		public enum eAdditionalRequiredData
		{
			None,
			Pick_Map,
			Pick_Player,
			Pick_Players,
			Pick_UpToXSpaces
		}

		public enum eAddictionalCondition
		{
			None,
			AtLeastOneStampPurchased,
			OtherPlayersHaveStamps,
			TwoPlayersHaveStamps
		}
		
		public enum eCardType
		{
			Chance,
			Dalvatia
		}
		
		/// <summary>
		/// These numbers are the card ids that CardCollection stores in its piles and serializes,
		/// so changing an existing number breaks saved pile data; Unknown is -1.
		/// </summary>
		public enum eActionType
		{
			Unknown 							= -1,
			//Chance
			/// <summary>
			/// Reroll one die.
			/// </summary>
			C_RerollOneDie						= 0,
			C_FirstClassBonus					= 1,
			C_SwapTwoPlayersPassports			= 2,
			C_BuyTopPassportFromPlayer			= 3,
			C_GetMoneyFromAllPlayers			= 4,
			C_CollectFromTheBank				= 5,
			C_MoveUpToXSpaces					= 6,
			C_GetOutOfJailFree					= 7,
			C_GoToJail							= 8,
			C_AdvanceToGo						= 9,
			C_PayHospitalFee					= 10,
			C_HighestRollerGetsMoney			= 11,
			C_HighestRollerPaysMoney			= 12,
			//Dalvatia
			M_StopActionAgainstYou				= 100,
			M_MostPassportsPaysYou				= 101,
			M_GetOutOfJailFree					= 102,
			M_PurchasePropertyForLess			= 103,
			M_StealFirstClassPassport			= 104,
			M_PurchaseStampInsteadOfOtherPlayer	= 105,
			M_MoveUpToXSpaces					= 106,
			M_GoToAnyLocation					= 107,
			M_SwapTopStampsWithOtherPlayer		= 108,
			M_ReturnTopStampsToBoard			= 109,
			M_ReverseVisitorFee					= 110,
			M_TakeTopStampFromOtherPlayer		= 111,
			M_StopActionAgainstYouToronto		= 112,
			M_StopActionAgainstYouBarcelona		= 113
		}
		
		[SerializeField]
		private eActionType _actionType;
		
		/// <summary>
		/// Gets the unqiue identifier.
		/// </summary>
		/// <value>The unqiue identifier.</value>
		public int id
		{
			// Because the id is the action value, two entries with the same action share an id,
			// and lookups by id in CardCollection return the first one.
			get { return (int)_actionType; }
		}
		
		/// <summary>
		/// Gets the type of the card.
		/// </summary>
		/// <value>The type of the card.</value>
		public eCardType CardType
		{
			get
			{
				// Action values below 100 are Chance cards and the rest are Dalvatia. New action
				// types must keep to this split.
				return (int)_actionType < (int)eActionType.M_StopActionAgainstYou ?
					eCardType.Chance :
					eCardType.Dalvatia;
			}
		}
		
		[SerializeField]
		eAdditionalRequiredData _additionalRequiredData;
		public eAdditionalRequiredData AdditionalRequiredData
		{
			get { return _additionalRequiredData; }
		}
		
		public eActionType ActionType
		{
			get { return _actionType; }
		}
		
		[SerializeField]
		bool _enable = true;
		public bool Enable
		{
			get { return _enable; }
		}
		
		[SerializeField]
		[Tooltip("Used to indicate whether the UI view should get altered as a result of the card performing an action in lieu of interacting with the UI.")]
		bool _changesView = false;
		public bool ChangesView
		{
			get { return _changesView; }
		}
		
		[SerializeField]
		bool _collectable = false;
		public bool Collectable
		{
			get { return _collectable; }
		}
		
		public string TitleKey
		{
			get
			{
				// Keys follow the enum member name, e.g. C_GoToJail gives "C_GoToJail_Title", so
				// renaming a member changes its localization keys too.
				return _actionType.ToString() + "_Title";
			}
		}
		
		public string SubtitleKey
		{
			get
			{
				return _actionType.ToString() + "_Subtitle";
			}
		}
		
		public string DescriptionKey
		{
			get
			{
				return _actionType.ToString() + "_Desc";
			}
		}
		
		[Tooltip("Used to tell the card system how many instances of this card should be created whenever the game starts.")]
		[SerializeField]
		int _countInGame = 1;
		public int CountInGame
		{
			get { return _countInGame; }
		}
		
		[Tooltip("The value that is used when resolving the card. Check the specific card's ActionType enumeration to know what this value represents.")]
		[SerializeField]
		int _value;
		/// <summary>
		/// Its meaning depends on ActionType and is not interpreted by this class.
		/// </summary>
		public int Value
		{
			get { return _value; }
		}
		
		[SerializeField]
		CardCondition _condition;
		public CardCondition Condition
		{
			get { return _condition; }
		}
		
		[SerializeField]
		eAddictionalCondition _additionalCondition;
		public eAddictionalCondition AdditionalCondition
		{
			get { return _additionalCondition; }
		}
		
		[Tooltip("The cards that can be played to cancel or override this card.")]
		[SerializeField]
		eActionType[] _playableCards;
		/// <summary>
		/// Returns the serialized array itself, so changes made by callers affect the card;
		/// CardManager.GetPlayableCards treats null and empty alike.
		/// </summary>
		public eActionType[] PlayableCards
		{
			get { return _playableCards; }
		}
		
		[Tooltip("Indicates whether the card explicitly exchanges passports between players.")]
		[SerializeField]
		bool _exchangesPassports = false;
		public bool ExchangesPassports
		{
			get { return _exchangesPassports; }
		}
		
		[SerializeField]
		bool _excludeCardPlayer = false;
		public bool ExcludeCardPlayer
		{
			get { return _excludeCardPlayer; }
		}
		
		[SerializeField]
		bool _selectCurrentPlayer = false;
		public bool SelectCurrentPlayer
		{
			get { return _selectCurrentPlayer; }
		}
		
		/// <summary>
		/// Protected, so only this class and its subclasses can call it; the field initializers
		/// supply the defaults, enabled and a count of one.
		/// </summary>
		protected Card()
		{
			
		}
	}
}
