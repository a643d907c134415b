/*
 * An empty model class that has only a parameterless constructor and holds no state.
 */
using UnityEngine;
using Teldelix.Dalvatia.Defines;

namespace Assets.Dalvatia.Source.Models
{
    public class Stamp
    {
        public Stamp() { }
    }

}
