using UnityEngine;

namespace Chaos.ParticleSystemExtensions
{
    public static class ParticleSystemExtension
    {
        /// <summary>
        /// Records the system's current settings so that LoadSnapshot can put them back later.
        /// </summary>
        public static ParticleSystemSnapshot GetSnapshot(this ParticleSystem pSys)
        {
            if (pSys == null) { return null; }
            return new ParticleSystemSnapshot(pSys);
        }

        /// <summary>
        /// Puts back the settings recorded by GetSnapshot. A null snapshot changes nothing.
        /// </summary>
        public static void LoadSnapshot(this ParticleSystem pSys, ParticleSystemSnapshot snapshot)
        {
            if (pSys == null || snapshot == null) { return; }
            snapshot.Load(pSys);
        }

        /// <summary>
        /// Writes the fields that the override sets onto the system; the others stay as they are.
        /// </summary>
        public static void ApplyOverrides(this ParticleSystem pSys, ParticleSystemOverride overrides)
        {
            if (pSys == null || overrides == null) { return; }
            overrides.Apply(pSys);
        }

        /// <summary>
        /// Moves the system's renderer to the named sorting layer. A null or empty name, or a
        /// system without a renderer, changes nothing.
        /// </summary>
        public static void SetSortingLayer(this ParticleSystem pSys, string sortingLayerName)
        {
            if (pSys == null || string.IsNullOrEmpty(sortingLayerName)) { return; }
            ParticleSystemRenderer pSysRenderer = pSys.GetComponent<ParticleSystemRenderer>();
            if (pSysRenderer == null) { return; }
            pSysRenderer.sortingLayerName = sortingLayerName;
        }
    }
}
