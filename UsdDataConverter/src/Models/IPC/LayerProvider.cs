using System;
using System.Collections.Generic;
using NLog;
using pxr;

namespace UsdDataConverter.Models.IPC
{
    /// <summary>
    ///     Контроллер, используемый для взаимодействия с RPR
    /// </summary>
    public class LayerProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Layer names are unique keys, so adding the same name twice throws from Dictionary.Add.
        /// </summary>
        private readonly Dictionary<string, RprIpcServer.Layer> _layers;
        private readonly RprIpcServer _server;

        /// <summary>
        ///     Конструктор контроллера. Используется для инициализации коллекции слоев
        /// </summary>
        public LayerProvider()
        {
            _layers = new Dictionary<string, RprIpcServer.Layer>();
        }

        /// <summary>
        ///     Конструктор контроллера с аргументом. Необходим для взаимодействия с фреймворком RRP
        /// </summary>
        /// <param name="server">Экземпляр сервера Ipc библиотеки Pixar</param>
        public LayerProvider(RprIpcServer server) : this()
        {
            _server = server ?? throw new ArgumentNullException("RrpIpcServer must be constructed");
        }

        /// <summary>
        ///     Добавление нового слоя
        /// </summary>
        /// <param name="layerName">Имя слоя</param>
        /// <param name="isRoot">Устанавливается ли слой корневым</param>
        /// <returns>Stage USD пространства текущего слоя</returns>
        public UsdStage AddLayerAndGetStage(string layerName, bool isRoot)
        {
            var stage = AddLayer(layerName, isRoot).GetStageRefPtr();
            if (stage == null)
                throw new Exception(
                    "RprIpcServer.layer returned null for pixar USD layer. Error in server code or in pxr library");
            return stage;
        }

        /// <summary>
        ///     Метод, вызываемый при внесении в слои изменений.
        /// </summary>
        /// <param name="layerName">Имя слоя</param>
        public void OnLayerEdit(string layerName)
        {
            // Names that are unknown are ignored. With no server, nothing is sent.
            if (_layers.ContainsKey(layerName)) _server?.OnLayerEdit(layerName, _layers[layerName]);
        }

        /// <summary>
        ///     Метод, вызываемый при внесении в слой изменений.
        /// </summary>
        public void OnLayersEdit()
        {
            foreach (var item in _layers)
                _server?.OnLayerEdit(item.Key, item.Value);
        }

        /// <summary>
        ///     Очищение сервера от слоев
        /// </summary>
        public void RemoveLayers()
        {
            // Layers are removed in reverse of insertion order. This relies on Dictionary keeping
            // insertion order while nothing has been removed.
            var list = new List<string>(_layers.Keys);
            list.Reverse();
            // Unlike the other methods, this one has no null check on the server, so it throws on
            // a provider without a server that has layers.
            foreach (var item in list) _server.RemoveLayer(item);

            _layers.Clear();
            // A forced collection runs after the layer objects are dropped.
            GC.Collect();
        }

        /// <summary>
        ///     Создание слоя на сервере и добавление его в коллекцию контроллера
        /// </summary>
        /// <param name="layerName">Имя создаваемого слоя</param>
        /// <param name="isRoot">Используется ли создаваемый слой корневым</param>
        /// <returns>Экземпляр созданного слоя</returns>
        private RprIpcServer.Layer AddLayer(string layerName, bool isRoot = false)
        {
            Logger.Debug($"Add layer: (Name:{layerName}, IsRoot:{isRoot})");
            // Without a server the layer is null, so this always throws for a provider created
            // without one.
            var layer = _server?.AddLayer(layerName, isRoot);
            if (layer == null)
                throw new NullReferenceException(
                    "RprIpcServer.AddLayer return null layer. IPC server doesn't started of mailfunction");
            _layers.Add(layerName, layer);
            return layer;
        }
    }
}
