/*
 * Contract for a casting service: support checks, device requirements and initialization.
 */
namespace Teldelix.Dalvatia.Cast.Internal
{
    public interface ICastService
    {
        bool IsSupported();
        bool IsAProblemDevice();
        void Initialize();
        bool DoesDeviceMeetRequirements();
        void ResolveRequirements();
    }
}
