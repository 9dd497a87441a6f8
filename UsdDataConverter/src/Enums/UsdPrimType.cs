/*
 * Internal kinds of prim: assembly, material, part and light.
 */
namespace UsdDataConverter.Enums
{
    internal enum UsdPrimType
    {
        Assembly,
        Material,
        Part,
        Light,
    }
}
