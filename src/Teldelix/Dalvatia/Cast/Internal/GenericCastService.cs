/*
 * Reports no cast capability: never supported, always a problem device, requirements never met,
 * and resolve and initialize do nothing.
 */
namespace Teldelix.Dalvatia.Cast.Internal
{
	internal sealed class GenericCastService : ICastService
	{
		public bool IsSupported()
		{
			return false;
		}

		public bool IsAProblemDevice()
		{
			return true;
		}

		public bool DoesDeviceMeetRequirements()
		{
			return false;
		}

		public void ResolveRequirements()
		{
		}

		public void Initialize()
		{
		}
	}
}
