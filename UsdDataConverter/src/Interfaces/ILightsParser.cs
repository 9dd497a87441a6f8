/*
 * Contract that turns LightsParseParams into InventorLights in a single Parse call.
 */
using UsdDataConverter.Models.InventorData;
using UsdDataConverter.Models.ParseParameters;

namespace UsdDataConverter.Interfaces
{
    public interface ILightsParser
    {
        InventorLights Parse(LightsParseParams parameters);
    }
}
