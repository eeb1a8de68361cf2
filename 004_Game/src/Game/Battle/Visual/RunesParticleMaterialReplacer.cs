/*
 * On a rune prefab's particle system: gives its renderer the material drawn for the hero class the
 * rune takes (ApplyReplace).
 */
using System;
using System.Collections.Generic;
using Match3.Common;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class RunesParticleMaterialReplacer : MonoBehaviour
    {
        [Serializable]
        public class ClassMaterial
        {
            public HeroClass heroClass;
            public Material material;
        }

        [SerializeField]
        private List<ClassMaterial> materials = new List<ClassMaterial>();

        public void ApplyReplace(HeroClass heroClass)
        {
            ClassMaterial found = materials.Find(m => m.heroClass == heroClass);
            ParticleSystemRenderer particleRenderer = GetComponent<ParticleSystemRenderer>();
            if (found != null && particleRenderer != null)
            {
                particleRenderer.material = found.material;
            }
        }
    }
}
