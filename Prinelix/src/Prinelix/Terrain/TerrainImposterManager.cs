/*
 * Lends zones reusable imposter and proxy GameObjects from two stacks, so they need not be created
 * and destroyed each time. PopImposter and GetRendererableProxy pop until they find an entry that
 * still exists, and build a new object only when the stack runs dry. PushImposter takes an
 * imposter back, moves each of its proxies into the proxy stack and parks everything, inactive,
 * under the manager. The shared imposter material is created on first access and then kept.
 */
using System.Collections.Generic;
using Prinelix.Rendering;
using UnityEngine;

namespace Prinelix.Terrain
{
    // Pools the imposters and mesh proxies zones draw far objects with; every imposter quad shares
    // one material. Past MIN_BILLBOARDABLES objects a zone skips BILLBOARD_DENSITY of every
    // BILLBOARD_DENSITY + 1.
    public class TerrainImposterManager : Singleton<TerrainImposterManager>
    {
        public const int MIN_BILLBOARDABLES = 100;
        /// <summary>
        /// At 1, every second object past the first 100 is skipped.
        /// </summary>
        public const int BILLBOARD_DENSITY = 1;

        /// <summary>
        /// Both pools are last-in, first-out, so the most recently returned object is lent first.
        /// </summary>
        private readonly Stack<TerrainImposter> _imposters = new Stack<TerrainImposter>();
        private readonly Stack<RenderableProxy> _proxies = new Stack<RenderableProxy>();
        private Material _imposterMaterial;

        public Material ImposterMaterial
        {
            get
            {
                // Unity's null check is also true for a destroyed material, so a lost material is
                // rebuilt here.
                if (_imposterMaterial == null)
                {
                    _imposterMaterial = new Material(Shader.Find("Prinelix/TerrainImposter")) { name = "TerrainImposter" };
                }
                return _imposterMaterial;
            }
        }

        public TerrainImposter PopImposter()
        {
            TerrainImposter imposter = null;
            // Pooled ones may have gone with a destroyed zone.
            while (imposter == null && _imposters.Count > 0)
            {
                imposter = _imposters.Pop();
            }
            if (imposter == null)
            {
                imposter = new GameObject("TerrainImposter").AddComponent<TerrainImposter>();
            }
            // Pooled imposters were deactivated in PushImposter, so one taken from the stack has
            // to be switched back on.
            imposter.gameObject.SetActive(true);
            return imposter;
        }

        public void PushImposter(TerrainImposter imposter)
        {
            if (imposter == null)
            {
                return;
            }
            imposter.Release();
            // Proxies go to the proxy pool, not with the imposter, so each one can later be lent
            // to any renderable.
            foreach (RenderableProxy proxy in imposter.RenderableProxies)
            {
                if (proxy != null)
                {
                    // Passing false keeps the proxy's local position, rotation and scale values as
                    // they were under the imposter.
                    proxy.transform.SetParent(transform, false);
                    proxy.gameObject.SetActive(false);
                    _proxies.Push(proxy);
                }
            }
            // Without this, the next zone that takes this imposter would find proxies that now sit
            // in the proxy pool.
            imposter.RenderableProxies.Clear();
            imposter.transform.SetParent(transform, false);
            imposter.gameObject.SetActive(false);
            _imposters.Push(imposter);
        }

        // A proxy drawing the renderable's mesh with its material.
        public RenderableProxy GetRendererableProxy(RenderableObject renderable)
        {
            RenderableProxy proxy = null;
            while (proxy == null && _proxies.Count > 0)
            {
                proxy = _proxies.Pop();
            }
            if (proxy == null)
            {
                proxy = new GameObject("RenderableProxy", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<RenderableProxy>();
            }
            // A reused proxy drops its previous mesh and material here; a null renderable throws
            // when it is dereferenced.
            proxy.MeshFilter.sharedMesh = renderable.MeshFilter.sharedMesh;
            proxy.MeshRenderer.sharedMaterial = renderable.MeshRenderer.sharedMaterial;
            proxy.gameObject.SetActive(true);
            return proxy;
        }
    }
}
