using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Teldelix.Dalvatia
{
    /// <summary>
    /// Holds the faces of the last roll. When that roll included the symbol, the symbol's die is
    /// stored as 0.
    /// </summary>
    public class DiceManager
    {
        private bool _symbolRolled;
        private List<int> _dice = new List<int>();

        public DiceManager()
        {
            Reset();
        }

        /// <summary>
        /// Returns a copy of the dice, so changing the returned array never changes the stored
        /// roll.
        /// </summary>
        public int[] Dice
        {
            get { return _dice.ToArray(); }
        }

        public bool SymbolRolled
        {
            get { return _symbolRolled; }
        }

        /// <summary>
        /// Returns true if the rolled values are the same as each other.
        /// Returns false if a symbol was rolled.
        /// </summary>
        public bool DoublesRolled
        {
            // With fewer than two dice this is always false. When the symbol was rolled it is also
            // false, even if the remaining values match.
            get
            {
                bool didDouble = true;

                if (!_symbolRolled && _dice.Count >= 2)
                {
                    // Only neighbouring dice are compared, and because equality carries along the
                    // list, this is enough to require all dice to be equal. For example, {4,4,4}
                    // gives true and {4,4,2} gives false.
                    for (int i = 0; i < _dice.Count - 1; i++)
                    {
                        if (_dice[i] != _dice[i + 1])
                        {
                            didDouble = false;
                            break;
                        }
                    }
                }
                else
                {
                    didDouble = false;
                }

                return didDouble;
            }
        }

        public int TotalRolled
        {
            get
            {
                int total = 0;
                total += _dice.Sum();

                // The symbol only ever sits on the last die, so only the last value is taken off.
                // After Roll that value is already 0: {5,0} totals 5.
                if (_symbolRolled)
                {
                    total -= _dice.Last();
                }

                return total;
            }
        }

        /// <summary>
        /// This clears the dice but leaves SymbolRolled as it was.
        /// </summary>
        public void Reset()
        {
            _dice.Clear();
        }

        /// <summary>
        /// Rolls the given number of dice. When includesSymbol is set, a 1 on
        /// the last die counts as the symbol and is stored as 0.
        /// </summary>
        /// <param name="numberDice"></param>
        /// <param name="includesSymbol"></param>
        /// <returns>total dice rolled (integer)</returns>
        public int Roll(int numberDice, bool includesSymbol)
        {
            // A count of zero or less returns 0 and leaves the previous dice untouched.
            if (numberDice <= 0) return 0;

            _dice.Clear();
            _symbolRolled = false;

            // roll dice
            for (int i = 0; i < numberDice; i++)
            {
                // The int overload of Random.Range excludes the upper bound, so each die shows 1
                // to 6.
                _dice.Add(Random.Range(1, 7));
            }

            // Only the last die can become the symbol. For example, {2,5,1} becomes {2,5,0}, which
            // totals 7 and is not a double.
            if (includesSymbol)
            {
                // check for symbol
                if (_dice.Last() == 1)
                {
                    _symbolRolled = true;
                    _dice[_dice.Count - 1] = 0;
                }
            }

            return TotalRolled;
        }

        /// <summary>
        /// Only for testing purposes. This lets us roll whatever number we want in testing.
        /// 
        /// Resets the symbol, then sets the first die to the forced value and the second
        /// die either to the same value (doubles) or to the symbol.
        /// 
        /// </summary>
        /// <param name="die"></param>
        /// <param name="forceDoubles"></param>
        /// <returns>the forced rolled result</returns>
        public int DebugForceDiceRoll(int die, bool forceDoubles)
        {
            // Unlike Roll, this always yields exactly two dice. The value of die is not range
            // checked.
            _dice.Clear();
            _symbolRolled = false;

            _dice.Add(die);

            // With forceDoubles and a die of 3 the dice are {3,3}, totalling 6 and counting as a
            // double. Without it they are {3,0} with the symbol set, totalling 3.
            if (forceDoubles)
            {
                _dice.Add(die);
            }
            else
            {
                _dice.Add(0);
                _symbolRolled = true;
            }

            return TotalRolled;
        }
    }
}
