/*
 * Scores candidate moves for a computer-controlled player: swapping, buying or stealing top
 * stamps, losing a stamp, moving to board spaces, exchanging two players' stamps and choosing an
 * airport destination. Each scorer reads live state through Game.inst.playerManager and the
 * AiClient's boardManager and returns a float, where larger is more attractive and negative marks
 * a loss. Many scores are a stamp size's integer value times small weights, with a bonus when
 * WillPlayerGetFullSet reports the stamp would complete a property group. Top-level callers fetch
 * the property group map once and pass it down, so nested set checks reuse it. The per-opponent
 * selection loops keep the first candidate and replace it only on a strictly higher score.
 */
using System;
using System.Collections.Generic;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Costs = Teldelix.Dalvatia.GameDefines.Costs;
using UnityEngine;

using Teldelix.Dalvatia.Defines;

/// <summary>
/// Holds only static helpers and no fields, so each call scores the game state as it stands at that
/// moment.
/// </summary>
public class AiLogic {

    /// <summary>
    /// Result of picking one opponent. If no opponent is examined it stays default, with player
    /// equal to Guid.Empty and effectiveness 0.
    /// </summary>
    public struct SwapResult
    {
        public Guid player;
        public float effectiveness;
        public float altEffectiveness;
    }

    /// <summary>
    /// Scores swapping the AI's top stamp with each opponent's top stamp and keeps the best. It
    /// returns the default result at once if the AI has no stamp, because the per-player scoring
    /// reads the AI's top stamp as the stamp given away.
    /// </summary>
    public static SwapResult SwapStamps(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer)
    {
        SwapResult result = new SwapResult();
        int stampId = Game.inst.playerManager[aiPlayer].PeekTopStamp();
        if (stampId == -1)
            return result;

		Dictionary<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> groups = client.boardManager.GetAllPropertyGroups();

		Teldelix.Dalvatia.Clients.AiClient.Print("Checking stamp swap effectiveness:");

        foreach(Player player in Game.inst.playerManager.Players)
        {
            if(player.id == aiPlayer)
                continue;

            float effectiveness = GetPlayerSwapResult(client, aiPlayer, player, groups);
            // The first opponent is taken unconditionally, so even a negative best score is
            // reported; later ones replace it only when strictly higher, so ties favour the
            // earlier player in Players order.
            if(Guid.Empty.Equals(result.player))
            {
                result.player = player.id;
                result.effectiveness = effectiveness;
            }
            else if(result.effectiveness < effectiveness)
            {
                result.player = player.id;
                result.effectiveness = effectiveness;
            }
        }
        Teldelix.Dalvatia.Clients.AiClient.Print("Best: " + result.effectiveness);
        return result;
    }

    /// <summary>
    /// Base score is 0.2 per step of size difference. The AI completing a set adds 0.05 per step of
    /// the gained stamp, and the opponent completing a set subtracts 0.05 per step of the given
    /// stamp. Example with gained size 3 and given size 1: 0.4, plus 0.15 for the AI's set, minus
    /// 0.05 for the opponent's set, giving 0.5.
    /// </summary>
    public static float GetPlayerSwapResult(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer, Player player, Dictionary<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> groups)
    {
        int sourceStampId = player.PeekTopStamp();
        // An opponent without a stamp offers nothing to swap, so it scores a neutral 0.
        if (sourceStampId == -1)
            return 0;

        int destStampId = Game.inst.playerManager[aiPlayer].PeekTopStamp();

        PropertyPassport destPass = client.boardManager.GetPropertyPassport(destStampId);
        PropertyPassport sourcePass = client.boardManager.GetPropertyPassport(sourceStampId);

        // ignoreLastStamp is true for both checks, so the final entry of each player's passports
        // list is not counted among what they already hold.
        bool aiPlayerWinSet = WillPlayerGetFullSet(client, aiPlayer, sourcePass.Id, true, groups);
        bool sourcePlayerWinSet = WillPlayerGetFullSet(client, player.id, destStampId, true, groups);

        float sourceEffectiveness = 0;
        int wierdEffectiveness = (int)sourcePass.StampSize - (int)destPass.StampSize;
        sourceEffectiveness = wierdEffectiveness * 0.2f;

        if (aiPlayerWinSet)		//If this swap results in a set then this is very effective.
            sourceEffectiveness += (int)sourcePass.StampSize * 0.05f;
        if (sourcePlayerWinSet)	//Dont worry too much about the players stamp, unless its big and might get them a set.
            sourceEffectiveness -= (int)destPass.StampSize * 0.05f;
        
			Teldelix.Dalvatia.Clients.AiClient.Print(player.name + ": " + sourceEffectiveness);

        return sourceEffectiveness;
    }

    /// <summary>
    /// Scores a swap with one given player, loading the property groups itself for callers without
    /// a map at hand.
    /// </summary>
    public static float GetSwapEffectiveness(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer, Guid sourcePlayer)
    {

        Player player = Game.inst.playerManager[sourcePlayer];
        Dictionary<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> groups = client.boardManager.GetAllPropertyGroups();
        return GetPlayerSwapResult(client, aiPlayer, player, groups);
    }

    /// <summary>
    /// Picks the opponent whose top stamp is best for the AI to buy, skipping opponents without a
    /// stamp and stamps whose space costs more than the AI's money. If none qualifies, the default
    /// result is returned.
    /// </summary>
    public static SwapResult BuyTopStamp(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer)
    {
        Player aiPlayerRef = Game.inst.playerManager[aiPlayer];

        SwapResult result = new SwapResult();

		Dictionary<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> groups = client.boardManager.GetAllPropertyGroups();

		Teldelix.Dalvatia.Clients.AiClient.Print("Checking stamp buy effectiveness:");

        foreach (Player player in Game.inst.playerManager.Players)
        {
            if (player.id == aiPlayer)
                continue;

            int playerStampId = player.PeekTopStamp();
            if (playerStampId == -1)
                continue;
            
            PropertyPassport playerPass = client.boardManager.GetPropertyPassport(playerStampId);
            BoardSpace playerSpace = client.boardManager.GetSpaceAtIndex(playerPass.BoardSpaceId);

            if (playerSpace.PurchasePrice > aiPlayerRef.money)
            {
                continue;
            }

            bool winSet = WillPlayerGetFullSet(client, aiPlayer, playerPass.Id, true, groups);
            // This remaining height belongs to the opponent, not the AI.
            float remainHeight = PassportController.GetRemainingStampHeight(player);
            bool needsStamp = remainHeight < 131.0f;


            bool iceWillWinWithStamp = PassportController.WillPlayerWinWithStamp(aiPlayerRef, playerPass.StampSize, winSet);

            float swapEffectiveness = 0;
            // Score is 0.1 per size step, plus 0.025 per step on completing a set, doubled if the
            // stamp would make the AI win. Example with size 4: 0.4 + 0.1 = 0.5, doubled to 1.0.
            swapEffectiveness += (int)playerPass.StampSize * 0.1f;
            if (winSet)     //If we get this result is a win then its highly effective.
                swapEffectiveness += (int)playerPass.StampSize * 0.025f;
            if( iceWillWinWithStamp )
                swapEffectiveness *= 2.0f;

			// This replaces rather than adds, so a doubled score above 1.0 is lowered to exactly
			// 1.0 when the opponent's remaining height is under 131.
			if(needsStamp)
				swapEffectiveness = 1.0f;

			Teldelix.Dalvatia.Clients.AiClient.Print(player.name + ": " + swapEffectiveness);

			if (Guid.Empty.Equals(result.player))
            {
                result.player = player.id;
                result.effectiveness = swapEffectiveness;
            }
            else if (result.effectiveness < swapEffectiveness)
            {
                result.player = player.id;
                result.effectiveness = swapEffectiveness;
            }
        }
        Teldelix.Dalvatia.Clients.AiClient.Print("Best: " + result.effectiveness);
        return result;
    }

	/// <summary>
	/// Determines the effectiveness of stealing a particular stamp from a player.
	/// </summary>
	/// <param name="client">The client.</param>
	/// <param name="aiPlayer">The ai player.</param>
	/// <param name="player">The player we are stealing from.</param>
	/// <param name="stampId">The stamp id we are stealing.</param>
	/// <param name="groups">The property groups that we will use in calculations.</param>
	/// <returns></returns>
	public static float CalculateStealStamp(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer, Player player, int stampId, bool steal, Dictionary<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> groups)
    {
        // Affordability is tested against the AI's money, and an unaffordable stamp returns 0
        // before any set or win checks.
        Player aiPlayerRef = Game.inst.playerManager[aiPlayer];
        PropertyPassport playerPass = client.boardManager.GetPropertyPassport(stampId);
        BoardSpace playerSpace = client.boardManager.GetSpaceAtIndex(playerPass.BoardSpaceId);
        if (playerSpace.PurchasePrice > aiPlayerRef.money)
        {
            return 0;
        }

        // The steal flag is passed through as ignoreLastStamp, so with steal true the last
        // passport of each player is left out of the set count.
        bool playerWinSet = WillPlayerGetFullSet(client, player.id, playerPass.Id, steal, groups);
        bool playerWillWin = PassportController.WillPlayerWinWithStamp(player, playerPass.StampSize, playerWinSet);

        bool aiPlayerWinSet = WillPlayerGetFullSet(client, aiPlayer, playerPass.Id, steal, groups);
        bool aiPlayerWillWin = PassportController.WillPlayerWinWithStamp(aiPlayerRef, playerPass.StampSize, aiPlayerWinSet);

        float swapEffectiveness = 0;
        // Base is 0.2 per size step, plus 0.05 per step for each of the two players that would
        // complete a set; either player winning overrides the sum with 1.0. Example with size 2:
        // 0.4, then 0.5 with one set, 0.6 with both.
        swapEffectiveness += (int)playerPass.StampSize * 0.2f;

        if (aiPlayerWinSet)     //If we get this result is a win then its highly effective.
			swapEffectiveness += (int)playerPass.StampSize * 0.05f;
		if (playerWinSet)     //If we get this result in a win then its highly effective.
			swapEffectiveness += (int)playerPass.StampSize * 0.05f;
		if (aiPlayerWillWin) //Steal this :D
            swapEffectiveness = 1.0f;
        if (playerWillWin)
            swapEffectiveness = 1.0f;

		Teldelix.Dalvatia.Clients.AiClient.Print(player.name + ": " + swapEffectiveness);

		return swapEffectiveness;
    }

    /// <summary>
    /// Returns a non-positive score for a stamp being lost. Without stampId it scores the AI's top
    /// stamp; with one it scores that stamp and also weighs what the AI itself would lose. It
    /// returns 0 when no stamp is found.
    /// </summary>
    public static float CalculateStampLoss(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer,  Player player, int stampId = -1)
    {
        Player aiPlayerRef = Game.inst.playerManager[aiPlayer];
        Dictionary<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> groups = client.boardManager.GetAllPropertyGroups();

        int playerStampId = -1;
        if (stampId == -1)
        {
            playerStampId = aiPlayerRef.PeekTopStamp();
        }
        else
        {
            playerStampId = stampId;
        }
        if (playerStampId == -1)
            return 0;

        PropertyPassport playerPass = client.boardManager.GetPropertyPassport(playerStampId);

        bool playerWinSet = WillPlayerGetFullSet(client, player.id, playerPass.Id, false, groups);
        float remainHeight = PassportController.GetRemainingStampHeight(player);
        bool playerNeedsStamp = remainHeight < 131.0f;

        float swapEffectiveness = 0;
        // Set checks here pass ignoreLastStamp false, so all passports count. Example with size 3:
        // -0.6, then -0.75 if player would complete a set.
        swapEffectiveness -= (int)playerPass.StampSize * 0.2f;

        if (playerWinSet)     //If we get this result is a win then its highly effective.
            swapEffectiveness -= (int)playerPass.StampSize * 0.05f;
        if (playerNeedsStamp)       //I dont want to lose this stamp, its close to a win.
            swapEffectiveness = -1.0f;

        // This block runs only when a stamp id was passed in; with the default -1 the AI's own set
        // and height are not considered.
        if(stampId != -1)   //Checking effectiveness of losing our top stamp.
        {
            bool aiPlayerWinSet = WillPlayerGetFullSet(client, aiPlayer, playerPass.Id, false, groups);
            float aiRemainHeight = PassportController.GetRemainingStampHeight(aiPlayerRef);
            bool aiPlayerNeedsStamp = aiRemainHeight < 131.0f;

            if (aiPlayerWinSet)     //If we get this result is a win then its highly effective.
                swapEffectiveness -= (int)playerPass.StampSize * 0.05f;
            // Assigning -1.0 replaces the accumulated value, so for a large stamp whose penalties
            // already sum below -1.0 it raises the score; size 4 with both set penalties gives
            // -1.2 before this.
            if (aiPlayerNeedsStamp)       //I dont want to lose this stamp, its close to a win.
                swapEffectiveness = -1.0f;
        }

        return swapEffectiveness;
    }

    /// <summary>
    /// True when the player holds exactly one passport fewer of the stamp's group than the group
    /// contains. Example: group of 3, holding 2 gives true; holding 1 or 3 gives false. FirstClass
    /// stamps never count as completing a set.
    /// </summary>
    public static bool WillPlayerGetFullSet(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer, int stampId, bool ignoreLastStamp, Dictionary<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> groups = null)
    {
        bool ret = false;

        Player aiPlayerRef = Game.inst.playerManager[aiPlayer];


		// The null default lets one-off checks load the group map here instead of receiving it.
		if(groups == null)
		groups = client.boardManager.GetAllPropertyGroups();
        
        PropertyPassport playerPass = client.boardManager.GetPropertyPassport(stampId);
        if (playerPass.PropertyGroup == Teldelix.Dalvatia.Gameplay.PropertyGroup.FirstClass)
            return false;

        int totalStamps = groups[playerPass.PropertyGroup].Count;
        int ownedStamps = 0;
        int playerStampCount = aiPlayerRef.passports.Count;

        // Only the final entry of the passports list is dropped; with no passports the count
        // becomes -1 and the loop does not run.
        if (ignoreLastStamp)
            playerStampCount--;

        for (int i = 0; i < playerStampCount; i++)
        {
            PropertyPassport pass = client.boardManager.GetPropertyPassport(aiPlayerRef.passports[i]);
            if (pass.PropertyGroup == playerPass.PropertyGroup)
            {
                ownedStamps++;
            }
        }

        if(ownedStamps == totalStamps - 1)
            ret = true;

        return ret;
    }

    /// <summary>
    /// Fixed scores per space type, an affordability test for airports, and for cities either a
    /// rent penalty if owned or a purchase value if not. Space types not listed in the switch score
    /// 0.
    /// </summary>
    public static float GetSpaceEffectiveness(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer, int spaceId)
    {
        Player aiPlayerRef = Game.inst.playerManager[aiPlayer];

        float score = 0;

        BoardSpace space = client.boardManager.GetSpaceAtIndex(spaceId);
        switch(space.Type)
        {
            case SpaceType.GOTO_JAIL:
                score = -0.4f;
                break;
            case SpaceType.FREE_PARKING:
            case SpaceType.JUST_VISITING:
                score = 0.0f;
                break;
            case SpaceType.GO:
            case SpaceType.CHANCE:
            case SpaceType.DALVATIA:
            case SpaceType.FIRST_CLASS:
                score = 0.2f;
                break;
            case SpaceType.AIRPORT:
                if (aiPlayerRef.money >= Costs.AIRPORT_COST)
                {
                    score = 0.5f;
                }
                else
                {
                    score = 0;
                }
                break;
            case SpaceType.CITY:
                int passportId = client.boardManager.GetPassportIdByPropertyIndex(spaceId);
                PropertyPassport pass = client.boardManager.GetPropertyPassport(passportId);
                // Any owner, the AI included, sends the city down the rent branch, scored by the
                // base rent against the AI's money.
                Player owner = client.boardManager.GetOwnerByPassportId(passportId);
                if (owner != null)
                {
                    score = GetMoneyEffectiveness(client, aiPlayer, space.BaseRentValue);
                }
                else
                {

                    // An unowned city uses the same 0.2 per size step and 0.05 per step set bonus
                    // as the stamp scorers, counting all the AI's passports.
                    score = (int)pass.StampSize * 0.2f;

                    bool winSet = WillPlayerGetFullSet(client, aiPlayer, passportId, false);
                    if (winSet)     //If we get this result is a win then its highly effective.
                        score += (int)pass.StampSize * 0.05f;
                }
                break;
        }

        return score;
    }

    /// <summary>
    /// Returns how many spaces ahead (counting from 1) the best-scoring space in range lies, with
    /// its score in spotEffectiveness. The &gt;= lets a later space win ties, and since the bar
    /// starts at 0 a space scoring 0 still counts. Example: scores 0.2, -0.4, 0.2 give 3 and 0.2;
    /// if all are negative the result is 0 with score 0.
    /// </summary>
    public static int GetMoveUpToSpaces(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer, int spaceRange, out float spotEffectiveness)
    {
        Player pRef = Game.inst.playerManager[aiPlayer];
        int ret = 0;
        spotEffectiveness = 0;

        List<int> spaceIds = client.boardManager.GetSpaceIdsBetween(pRef.PositionId, spaceRange);
        for(int s = 0; s < spaceIds.Count;s++)
        {
            float spaceValue = GetSpaceEffectiveness(client, aiPlayer, spaceIds[s]);
            if(spaceValue >= spotEffectiveness)
            {
                spotEffectiveness = spaceValue;
                ret = s + 1;
            }
        }

        return ret;
    }

    /// <summary>
    /// Example with 1000 money: paying 200 gives 0, 300 gives -0.5 (over a quarter), and 1000 gives
    /// -1.0, since money must be strictly greater than amount.
    /// </summary>
    public static float GetMoneyEffectiveness(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer, int amount)
    {
        Player pRef = Game.inst.playerManager[aiPlayer];

        if (pRef.money > amount)
        {
            float percent = (float)amount / pRef.money;

            if (percent > 0.25f)
                return -0.5f;

            return 0;
        }

        return -1.0f;
    }

    /// <summary>
    /// Every player with a top stamp, the AI included, is scored at 0.125 per size step plus half
    /// the ratio of total tray height to that player's total stamp height. player1 is the top
    /// scorer and player2 the top scorer among the rest, excluding the AI. Returns false when fewer
    /// than two players have stamps.
    /// </summary>
    public static bool SwapTwoStamps(Teldelix.Dalvatia.Clients.AiClient client,Guid aiPlayer, out Guid player1, out Guid player2)
    {
        Dictionary<Guid, float> playerStampHeight = new Dictionary<Guid, float>();
        Dictionary<Guid, float> playerEffectiveness = new Dictionary<Guid, float>();

        Guid goodPlayer = Guid.Empty;
        Guid badPlayer = Guid.Empty;

        float remainHeight = PassportDefines.TrayHeightLeft + PassportDefines.TrayHeightRight;
        float highest = 0;
        float lowest = 0;
        foreach (Player player in Game.inst.playerManager.Players)
        {
            float height = 0;
            int playerStampId = player.PeekTopStamp();
            if (playerStampId == -1)
                continue;
            PropertyPassport playerPass = client.boardManager.GetPropertyPassport(playerStampId);
            float totalHeight = PassportController.CalculateTotalStampHeight(player);
            // Example: size 2, tray total 200 and stamp height 100 give 0.25 + 1.0 = 1.25.
            height = (int)playerPass.StampSize * 0.125f;
            height += (remainHeight / totalHeight / 2);

            // This stored value works out to 1 minus the score above, -0.25 in the example; that
            // dictionary is read below only for its count and keys.
            lowest = (-((int)playerPass.StampSize * 0.125f)) + 0.5f;
            lowest += -(remainHeight / totalHeight / 2) + 0.5f;

            playerStampHeight.Add(player.id, lowest);
            playerEffectiveness.Add(player.id, height);
        }
        highest = 0;
        lowest = 0;
        if (playerStampHeight.Count < 2)
        {
            player1 = Guid.Empty;
            player2 = Guid.Empty;
            return false;
        }

        // With exactly two candidates they are returned in the dictionary's enumeration order
        // without scoring, and the AI may be one of them.
        if (playerStampHeight.Count == 2)
        {
            Guid[] keys = new Guid[2];
            playerStampHeight.Keys.CopyTo(keys, 0);
            player1 = keys[0];
            player2 = keys[1];
            return true;
        }

        // Only scores above 0 are taken, so an output can stay Guid.Empty while true is still
        // returned; this first pass can select the AI itself.
        foreach (KeyValuePair<Guid, float> pair in playerEffectiveness)
        {
            if (pair.Value > highest)
            {
                badPlayer = pair.Key;
                highest = pair.Value;
            }
        }
        // lowest was reset to 0, so this pass keeps the largest remaining score above 0.
        foreach (KeyValuePair<Guid, float> pair in playerEffectiveness)
        {
            if (pair.Key == badPlayer || pair.Key == aiPlayer)
                continue;

            if (pair.Value > lowest)
            {
                goodPlayer = pair.Key;
                lowest = pair.Value;
            }
        }

		player1 = badPlayer;
        player2 = goodPlayer;
        return true;
    }

    /// <summary>
    /// Mean top-stamp value of the other players, at 0.25 per size step, minus the AI's own.
    /// Opponents without a stamp still count in the divisor. Example: opponents with sizes 4, 2 and
    /// none give (1.0 + 0.5) / 3 = 0.5; an AI size of 2 subtracts 0.5, leaving 0.
    /// </summary>
    public static float ReturnTopStamps(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer)
    {
        Player aiPlayerRef = Game.inst.playerManager[aiPlayer];
        // The division happens only inside the loop over other players, so a game with just the AI
        // never divides by this zero.
        int playersExcludingAi = Game.inst.playerManager.Players.Count - 1;

        float value = 0.0f;
        float myStampValue = 0.0f;

        int aiPlayerStamp = aiPlayerRef.PeekTopStamp();
        if (aiPlayerStamp != -1)
        {
            PropertyPassport aiStampPass = client.boardManager.GetPropertyPassport(aiPlayerStamp);
            myStampValue = (int)aiStampPass.StampSize * 0.25f;
        }

        foreach (Player player in Game.inst.playerManager.Players)
        {
            if (player.id == aiPlayer)
                continue;

            int otherPlayerStampId = player.PeekTopStamp();
            if (otherPlayerStampId == -1)
                continue;

            PropertyPassport otherPlayerStamp = client.boardManager.GetPropertyPassport(otherPlayerStampId);

            value +=  ((int)otherPlayerStamp.StampSize * 0.25f) / playersExcludingAi;                
        }

        return value - myStampValue;
    }

    /// <summary>
    /// Returns the board space id to travel to. It prefers an unowned stamp completing a group the
    /// AI otherwise owns, then the largest affordable unowned stamp, else space 35. moneyOffset is
    /// subtracted from the AI's money before affordability checks.
    /// </summary>
    public static int AirportChoice(Teldelix.Dalvatia.Clients.AiClient client, Guid aiPlayer, int moneyOffset = 0)
    {
        bool needsMoreCards = false;
        PropertyPassport bestStamp = null;
        PropertyPassport completeStamp = null;

        // Fewer than three cards makes space 35 a possible pick even when a stamp is available.
        if (Game.inst.playerManager[aiPlayer].cards.Count < 3)
            needsMoreCards = true;

        Dictionary<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> groups = client.boardManager.GetAllPropertyGroups();

        foreach (KeyValuePair<Teldelix.Dalvatia.Gameplay.PropertyGroup, List<PropertyPassport>> pair in groups)
        {
            bool useful = false;
            int playerWinCount = 0;
            PropertyPassport potentialFullSet = null;
            BoardSpace space = null;
            for (int i = 0; i < pair.Value.Count; i++)
            {
                space = client.boardManager.GetSpaceAtIndex(pair.Value[i].BoardSpaceId);

                // The first unaffordable passport stops the scan of this group, so later entries
                // in it are neither counted nor offered.
                if (space.PurchasePrice > Game.inst.playerManager[aiPlayer].money - moneyOffset)
                    break;

                Player owner = client.boardManager.GetOwnerByPassportId(pair.Value[i].Id);
                if (owner != null && owner.id == aiPlayer)
                {
                    playerWinCount++;
                }
                else if(owner == null)
                {
                    if(potentialFullSet == null)
                    {
                        potentialFullSet = pair.Value[i];
                    }
                    useful = true;
                    // With >=, a later stamp of equal size, in any group, replaces the current
                    // best.
                    if (bestStamp == null)
                    {
                        bestStamp = pair.Value[i];
                    }
                    else if (pair.Value[i].StampSize >= bestStamp.StampSize)
                    {
                        bestStamp = pair.Value[i];
                    }
                }
            }

            // The AI owning all but one entry plus at least one unowned entry leaves exactly one
            // unowned and none held by others, so potentialFullSet is that stamp. Across groups
            // the larger stamp wins, ties keeping the first.
            if (playerWinCount == pair.Value.Count - 1 && useful)
            {
                if (completeStamp == null)
                {
                    completeStamp = potentialFullSet;
                }
                else if(potentialFullSet.StampSize > completeStamp.StampSize)
                {
                    completeStamp = potentialFullSet;
                } 
            }
        }

        Teldelix.Dalvatia.Clients.AiClient.Print("Airport Choice:");
        if (bestStamp != null)
            Teldelix.Dalvatia.Clients.AiClient.Print("Best Stamp: " + bestStamp.Id);
        else
            Teldelix.Dalvatia.Clients.AiClient.Print("Best Stamp: No");

        if (completeStamp != null)
            Teldelix.Dalvatia.Clients.AiClient.Print("Full Set Stamp: " + completeStamp.Id);
        else
            Teldelix.Dalvatia.Clients.AiClient.Print("Full Set Stamp: No");

        Teldelix.Dalvatia.Clients.AiClient.Print("Need More Cards: " + needsMoreCards);

        if (completeStamp != null)
        {
            return completeStamp.BoardSpaceId;
        }
        else if (bestStamp != null)
        {

            // The AI winning with the best stamp takes precedence over wanting cards; set
            // completion is passed as false here.
            if (PassportController.WillPlayerWinWithStamp(Game.inst.playerManager[aiPlayer], bestStamp.StampSize, false))
            {
                return bestStamp.BoardSpaceId;
            }

            // With too few cards, Random.value chooses between the stamp and space 35 at roughly
            // even odds.
            if (needsMoreCards)
            {
                //Sometimes go for a card.
                if (UnityEngine.Random.value <= 0.5f)
                {
                    return bestStamp.BoardSpaceId;
                }
                else
                {
                    return 35;
                }
            }
            else
            {
                return bestStamp.BoardSpaceId;
            }
            
        }

        //no stamps? Get a card;
        return 35;
    }
}
