/*
 * Helpers for the USD writers. One turns a prim type and a raw name into a prefixed, cleaned prim
 * name. The other turns an Inventor camera into a 4x4 transform laid out in USD's row-vector form.
 */
using System;
using Inventor;
using NLog;
using pxr;
using UsdDataConverter.Enums;
using UsdDataConverter.Utilities;
using View = Inventor.View;

namespace UsdDataConverter.Models.UsdModels
{
    internal static class UsdUtilites
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Получение имени в формате USD
        /// </summary>
        /// <param name="type">Тип объекта. Используется для определения префикса в имени</param>
        /// <param name="name">Переменная имени</param>
        /// <returns>Имя, обработанное под формат USD</returns>
        public static string GetUsdPrimName(UsdPrimType type, string name)
        {
            // Types without a case get no prefix. The prefix is added before cleaning, so it
            // passes through NameUtilites too; Part with Bolt gives the cleaned p_Bolt.
            var prefix = string.Empty;
            switch (type)
            {
                case UsdPrimType.Assembly:
                    prefix = "a_";
                    break;

                case UsdPrimType.Material:
                    prefix = "m_";
                    break;

                case UsdPrimType.Light:
                    prefix = "l_";
                    break;

                case UsdPrimType.Part:
                    prefix = "p_";
                    break;
            }

            return NameUtilites.GetClearNameToUsd($"{prefix}{name}");
        }

        public static GfMatrix4d GetCameraTransform(Camera camera)
        {
            var position = camera.Eye;
            var target = camera.Target;
            var upVector = camera.UpVector;
            var cameraDir = upVector.AsVector().Copy();
            // The direction runs from the target to the eye, so the camera looks down its own
            // negative Z axis. The copied up vector only supplies a Vector object whose components
            // are then overwritten.
            cameraDir.X = position.X - target.X;
            cameraDir.Y = position.Y - target.Y;
            cameraDir.Z = position.Z - target.Z;
            cameraDir.Normalize();
            // The right axis is up × back. Example: eye (0,0,10), target at the origin and up
            // (0,1,0) give back (0,0,1) and right (1,0,0), so the rows are an identity rotation
            // plus translation (0,0,10). The up vector is used exactly as given.
            var vector = upVector.AsVector().CrossProduct(cameraDir);

            //Получение трансформации в системе координат, принятой в USD
            var data = new[]
            {
                vector.X, vector.Y, vector.Z, 0.0,
                upVector.X, upVector.Y, upVector.Z, 0.0,
                cameraDir.X, cameraDir.Y, cameraDir.Z, 0.0,
                position.X, position.Y, position.Z, 1.0
            };
            var lookAtMatrix = new GfMatrix4d();
            lookAtMatrix.CopyFromArray(data);

            return lookAtMatrix;
        }
    }
}
