using System;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// Values of the running build, shipped as the "build-values" resource.
    /// </summary>
    [Serializable]
    public class JsonBuildValues
    {
        public int bundleVersionCode;
    }
}
