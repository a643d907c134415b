using System;
using UnityEngine;

namespace Teldelix.Combustion.Attributes
{
    /// <summary>
    /// Description can be set through the constructor or as a named property on the attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BoilerplateDescriptionAttribute : Attribute
    {
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Initializes a new instance of the BoilerplateDescriptionAttribute.
        /// </summary>
        public BoilerplateDescriptionAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the BoilerplateDescriptionAttribute.
        /// </summary>
        /// <param name="description">The description.</param>
        public BoilerplateDescriptionAttribute(string description)
        {
            _description = description;
        }

        private string _description;
    }
}
