using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NLog;
using pxr;
using UsdDataConverter.Models.InventorData;

namespace UsdDataConverter.Models.IPC
{
    /// <summary>
    /// Controller for material provider inside USD layers and export
    /// </summary>
    internal class MaterialXProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly RprIpcServer _server;
        private readonly Dictionary<string, InventorMaterialX> _materials;
        private string _customStoragePath;
        /// <summary>
        /// Material files sit under this relative path inside the export root, or under a prefix
        /// set by ChangeStoragePath.
        /// </summary>
        private const string CUSTOM_MAT_LIB_RELATIVE_PATH = "MaterialLibrary/Materials";

        /// <summary>
        /// Constructor MaterialProvider
        /// </summary>
        public MaterialXProvider()
        {
            _customStoragePath = CUSTOM_MAT_LIB_RELATIVE_PATH;
            _materials = new Dictionary<string, InventorMaterialX>();
        }

        /// <summary>
        /// Constructor MaterialProvider, that uses RRP libraries Ipc
        /// </summary>
        /// <param name="server">Excemplar of Ipc Server</param>
        public MaterialXProvider(RprIpcServer server) : this()
        {
            _server = server ?? throw new ArgumentNullException("RrpIpcServer must be constructed");
        }

        /// <summary>
        /// Adding new Material to Layer Provider materials collection
        /// </summary>
        /// <param name="newMaterial">New material object for user</param>
        public void AddMaterial(InventorMaterialX newMaterial)
        {
            // Materials are keyed only by name. A later material with the same name but different
            // data is ignored.
            if (_materials.TryGetValue(newMaterial.Name, out _))
                return;

            _materials.Add(newMaterial.Name, newMaterial);
        }

        /// <summary>
        /// A null or empty value keeps the current path. The prefix is always prepended to the
        /// default relative path, not to any earlier custom path.
        /// </summary>
        public void ChangeStoragePath(string newStoragePath)
        {
            if (!string.IsNullOrEmpty(newStoragePath))
                _customStoragePath = newStoragePath + '/' + CUSTOM_MAT_LIB_RELATIVE_PATH;
        }

        /// <summary>
        /// Getting a correct path to material file relative to assembly folder
        /// </summary>
        /// <param name="material">Material of which to get path</param>
        /// <returns>Correct path</returns>
        public string GetRelativePathFromAssembly(InventorMaterialX material)
        {
            // Starts from the material's way up to the root: "Steel" with the default path gives
            // "./MaterialLibrary/Materials/Steel.mtlx" in the root, "../MaterialLibrary/..." one level below.
            return $"{material.PathToRoot.TrimEnd('/')}/{GetRelativePathFromRoot(material)}";
        }

        /// <summary>
        /// Getting a correct path to material file relative to export root folder
        /// </summary>
        /// <param name="material">Material of which to get path</param>
        /// <returns>Correct path</returns>
        public string GetRelativePathFromRoot(InventorMaterialX material)
        {
            return $"{_customStoragePath}/{material.Name}.mtlx";
        }

        /// <summary>
        /// Exporting materials by Ipc server
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public void ExportByIpc()
        {
            if (_server == null)
            {
                var message = "Can't export material by IPC, server is null";
                Logger.Error(message);
                throw new ArgumentNullException(message);
            }

            // Material files are sent under their root-relative path as UTF-8 bytes.
            foreach (var material in _materials.Values)
            {
                _server.AddMaterial(GetRelativePathFromRoot(material),
                    new StdUInt8Vector(Encoding.UTF8.GetBytes(material.MaterialData).ToList()));
            }
        }

        /// <summary>
        /// Exporting materials directly to file storage
        /// </summary>
        /// <param name="rootDirectory">Root export folder where 
        /// *export_fold*/*root of layer storage*/*Your path* where Your path is relative to the module</param>
        /// <exception cref="ArgumentNullException"></exception>
        public void ExportToDirectory(string rootDirectory)
        {
            if (string.IsNullOrEmpty(rootDirectory))
            {
                const string message = "Incorrect directory to export material";
                Logger.Error(message);
                throw new ArgumentNullException(message);
            }

            // Separators are normalised to the platform character, so a mixed path such as
            // "C:\out/MaterialLibrary/Materials" becomes consistent.
            var directory = (rootDirectory + '/' + _customStoragePath).Replace('/', Path.DirectorySeparatorChar);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            foreach (var material in _materials.Values)
            {
                // Existing files with the same name are overwritten.
                File.WriteAllText($"{directory}/{material.Name}.mtlx", material.MaterialData);
            }
        }
    }
}
