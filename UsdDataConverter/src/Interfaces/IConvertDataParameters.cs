/*
 * Supplies IpcDataFormat and UsdDataFormat as plain ints, not enum values.
 */
namespace UsdDataConverter.Interfaces
{
    public interface IConvertDataParameters
    {
        int IpcDataFormat { get; }
        int UsdDataFormat { get; }
    }
}
