/*
 * Read-only bundle of conversion inputs: the Inventor application and assembly document, format
 * and light settings, root file name, material library path, TCP address and an export-to-file
 * flag.
 */
using Inventor;

namespace UsdDataConverter.Interfaces
{
    public interface IConvertParameters
    {
        Application Application { get; }

        AssemblyDocument AssemblyDocument { get; }

        IConvertDataParameters ConverterDataParameters { get; }

        ILightsParameters LightsParameters { get; }

        string RootAssemblyFilename { get; }

        string MatLibPath { get; }

        string TcpAddress { get; }

        bool ExportToFile { get; }
    }
}
