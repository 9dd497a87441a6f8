/*
 * Creates an IInventorDataParser through its single Build method.
 */
namespace UsdDataConverter.Interfaces
{
    public interface IInventorDataParserBuilder
    {
        IInventorDataParser Build();
    }
}
