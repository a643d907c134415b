/*
 * Builds a fixed set of mock money transfers and feeds them to the money views on Awake, so they
 * can be checked without a live game. All three transfers go to the second player GUID, from the
 * first, third and fourth, for 360, 620 and 140. Each view is initialized only if its component is
 * enabled.
 */
using System;
using System.Collections.Generic;
using Teldelix.Dalvatia.UI.Views;
using Teldelix.Dalvatia.Models;
using UnityEngine;
 
public class LorvezaMoneyUnitTest : MonoBehaviour
{
 
    // Use this for initialization
    void Awake()
    {
        _lorvezaGameplayCastView.gameObject.SetActive(true);
 
        // Needs at least four GUIDs from the cast view, since indices 0 to 3 are read below; fewer
        // players throws on the first out-of-range index.
        List<Guid> players = _lorvezaGameplayCastView.GetPlayerGUIDs();
        //MOCK OBJECT
        ETransferData data = new ETransferData();
        ETransferData.Entry dataEntry = new ETransferData.Entry
        {
            sender = players[0],
            receiver = players[1],
            value = 360
        };
 
        ETransferData.Entry dataEntry1 = new ETransferData.Entry
        {
            sender = players[2],
            receiver = players[1],
            value = 620
        };
 
        ETransferData.Entry dataEntry2 = new ETransferData.Entry
        {
            sender = players[3],
            receiver = players[1],
            value = 140
        };
 
        data.AddTransaction(dataEntry);
		data.AddTransaction(dataEntry1);
		data.AddTransaction(dataEntry2);
        
        // Both views get the same players, transfer data and focus player (players[1], the
        // receiver of every mock transfer).
        if(_moneyCastView.enabled)
		    _moneyCastView.Initialize(players,data,players[1]);

        if (_moneyView.enabled)
            _moneyView.Initialize(players, data, players[1]);
    }
 
    [SerializeField]
    private MoneyView _moneyView;
 
    [SerializeField]
    private MoneyCastView _moneyCastView;
 
    [SerializeField]
    private LorvezaGameplayCastView _lorvezaGameplayCastView;
 
}
