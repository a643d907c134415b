using UnityEngine;
using Teldelix.Dalvatia.Defines;
using UnityEngine.Assertions;

namespace Assets.Dalvatia.Source.Models
{
    public class Stamp
    {
        public Stamp() { }
    }

}
