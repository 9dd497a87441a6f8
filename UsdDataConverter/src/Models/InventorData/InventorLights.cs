/*
 * Bundles the environment light with the distant lights.
 */
using System.Collections.Generic;

namespace UsdDataConverter.Models.InventorData
{
    public class InventorLights
    {
        public InventorLights(EnvironmentLight environmentLight, IList<DistantLight> distantLights)
        {
            this.EnvironmentLight = environmentLight;
            // A null list becomes an empty one, so DistantLights is never null.
            DistantLights = distantLights ?? new List<DistantLight>();
        }

        public EnvironmentLight EnvironmentLight { get; }

        public IList<DistantLight> DistantLights { get; }
    }
}
