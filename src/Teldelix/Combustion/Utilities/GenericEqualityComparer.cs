/*
 * Compares values with their own Equals and GetHashCode, so a null first argument or obj throws.
 */
using System;
using System.Collections.Generic;

namespace Teldelix.Combustion.Utilities
{
	public sealed class GenericEqualityComparer<TType> : IEqualityComparer<TType>
	{
		public bool Equals(TType x, TType y)
		{
			return x.Equals(y);
		}

		public int GetHashCode(TType obj)
		{
			return obj.GetHashCode();
		}
	}
}
