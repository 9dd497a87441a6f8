/*
 * Contract that reads an InventorCamera from an Inventor Application.
 */
using Inventor;
using UsdDataConverter.Models.InventorData;

namespace UsdDataConverter.Interfaces
{
    public interface ICameraParser
    {
        InventorCamera Parse(Application inventor);
    }
}
