/*
 * Copies the conversion settings that the geometry section needs into read-only properties. The
 * values are read once, in the constructor, from the convert parameters and the IPC providers.
 */
using Inventor;
using UsdDataConverter.Enums;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models.IPC;

namespace UsdDataConverter.Models
{
    internal class GeometryStageParameters
    {
        #region constructor

        public GeometryStageParameters(IConvertParameters convertParameters, IpcDataProviders ipcDataProviders)
        {
            IpcDataProviders = ipcDataProviders;
            AssemblyDocument = convertParameters.AssemblyDocument;
            AssemblyFilename = convertParameters.RootAssemblyFilename;
            ExportToFile = convertParameters.ExportToFile;
            // The output target picks the format: an export to file uses the USD data format, and
            // otherwise the IPC data format is used. Either value is cast to UsdDataFormat.
            UsdFormat = (UsdDataFormat)(convertParameters.ExportToFile ?
                convertParameters.ConverterDataParameters.UsdDataFormat :
                convertParameters.ConverterDataParameters.IpcDataFormat);
        }

        #endregion

        #region properties

        public AssemblyDocument AssemblyDocument { get; }

        public string AssemblyFilename { get; }

        public bool ExportToFile { get; }

        public IpcDataProviders IpcDataProviders { get; }

        public UsdDataFormat UsdFormat { get; }

        #endregion
    }
}
