/*
 * Groups the assemblies, lights and camera parsers behind one object.
 */
namespace UsdDataConverter.Interfaces
{
    public interface IInventorDataParser
    {
        IAssembliesParser AssembliesParser { get; }

        ILightsParser LightsParser { get; }

        ICameraParser CameraParser { get; }
    }
}
