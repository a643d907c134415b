using System;
using System.Collections.Generic;
using UnityEngine;
 
public class ProbabilityList
{
    private Dictionary<Guid, float> _list = new Dictionary<Guid, float>();
 
    public int Count { get { return _list.Count; } }
 
    public ProbabilityList()
    {
    }
 
    public void Add(Guid id, float probablity)
    {
        _list.Add(id, probablity);
    }
 
    /// <summary>
    /// Only entries tied at the highest value are candidates. One is picked at random and wins with
    /// its own probability; otherwise Guid.Empty is returned. Example: with 0.7, 0.7 and 0.3, one
    /// of the 0.7 entries is picked and wins 70% of the time.
    /// </summary>
    public Guid Execute()
    {
        // Entries of 0 tie with this start value and become candidates. With no entries, or only
        // negative ones, there is no candidate and the lookup below throws.
        float highestProbability = 0;
        List<Guid> containsHighestProbability = new List<Guid>();
 
        //GET ALL PLAYERS CONTAINING THE HIGHEST PRIORITY
        foreach (KeyValuePair<Guid, float> kvp in _list)
        {
            if (kvp.Value > highestProbability)
            {
                highestProbability = kvp.Value;
                containsHighestProbability.Clear();
                containsHighestProbability.Add(kvp.Key);
            }
            else if (kvp.Value == highestProbability)
            {
                highestProbability = kvp.Value;
                containsHighestProbability.Add(kvp.Key);
            }
        }
 
        int playerIndex = 0;
 
        //this is executed when there are multiple players within the same priority, answer is randomized.
        //Eg. 3 players priority 0.7 --> Choose at random since all have the same priority
        if (containsHighestProbability.Count > 1)
        {
            // The integer Range excludes its upper bound, so the index is always valid.
            playerIndex = UnityEngine.Random.Range(0, containsHighestProbability.Count);
        }
 
        float predefinedProbability = _list[containsHighestProbability[playerIndex]];
        if (UnityEngine.Random.value < predefinedProbability)
        {            
            return containsHighestProbability[playerIndex];
        }
 
        //Default; nobody won
        return Guid.Empty;
    }
}
