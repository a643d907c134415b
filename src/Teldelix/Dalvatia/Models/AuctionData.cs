namespace Teldelix.Dalvatia.Models
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The state of an auction for one passport, as it travels between host and clients.
	/// </summary>
	public class AuctionData
	{
		private const string PASSPORT_ID = "passportId";
		private const string HIGHEST_BIDDER = "highestBidder";
		private const string HIGHEST_BID = "highestBid";
		private const string CURRENT_BIDDER = "currentPlayerBidding";
		private const string PREVIOUS_BIDDER = "previousPlayerBidding";
		private const string STILL_IN = "playersStillInAuction";

		public int passportId;
		public Guid highestBidder;
		public int highestBid;
		public Guid currentPlayerBidding;
		public Guid previousPlayerBidding;
		public List<Guid> playersStillInAuction = new List<Guid>();

		public AuctionData()
		{
		}

		public AuctionData(IDictionary<string, object> source)
		{
			var data = new GameData(source);
			passportId = data.GetData<int>(PASSPORT_ID);
			highestBidder = data.GetAsGuid(HIGHEST_BIDDER);
			highestBid = data.GetData<int>(HIGHEST_BID);
			currentPlayerBidding = data.GetAsGuid(CURRENT_BIDDER);
			previousPlayerBidding = data.GetAsGuid(PREVIOUS_BIDDER);
			playersStillInAuction = GameData.ToGuids(data.GetData<string[]>(STILL_IN));
		}

		public IDictionary<string, object> Serialize()
		{
			return new Dictionary<string, object>
			{
				{ PASSPORT_ID, passportId },
				{ HIGHEST_BIDDER, highestBidder.ToString() },
				{ HIGHEST_BID, highestBid },
				{ CURRENT_BIDDER, currentPlayerBidding.ToString() },
				{ PREVIOUS_BIDDER, previousPlayerBidding.ToString() },
				{ STILL_IN, GameData.ToStrings(playersStillInAuction) }
			};
		}

		public void Update(AuctionData other)
		{
			passportId = other.passportId;
			highestBidder = other.highestBidder;
			highestBid = other.highestBid;
			currentPlayerBidding = other.currentPlayerBidding;
			previousPlayerBidding = other.previousPlayerBidding;
			playersStillInAuction = new List<Guid>(other.playersStillInAuction);
		}
	}
}
