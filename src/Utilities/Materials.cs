/*
 * Serializable data holders for inspector-edited material lists. Materials groups separate boy,
 * girl and robot lists, each exposed through a getter that returns the list itself, so callers can
 * change its contents. MaterialsConfigurations wraps a flag, an integer index defaulting to 0, and
 * a list of Materials groups, all exposed read-only by reference.
 */
using System.Collections.Generic;
using UnityEngine;
using Attributes;
using System;

namespace Utilities
{
    [Serializable]
    public class Materials
    {
        [SerializeField]
        private bool fold = false;
        [SerializeField]
        private String newBoyMaterialName;
        [SerializeField]
        private List<Material> boyConfigurations;
        public List<Material> PboyConfigurations {get { return boyConfigurations; }}

        [SerializeField]
        private String newGirlMaterialName;
        [SerializeField]
        private List<Material> girlConfigurations;
        public List<Material> PgirlConfigurations {get { return girlConfigurations; }}        

        [SerializeField]
        private String newRobotMaterialName;
        [SerializeField]
        private List<Material> robotConfigurations;
        
        public List<Material> ProbotConfigurations => robotConfigurations;
    }

    [Serializable]
    public class MaterialsConfigurations
    {
        [SerializeField]
        private bool set = false;
        /// <summary>
        /// Starts false unless set in serialized data; only a getter is provided.
        /// </summary>
        public bool Pset {get { return set; }}

        [SerializeField]
        private int configuration = 0;
        public int Pconfiguration {get { return configuration; }}

        [SerializeField]
        private List<Materials> materials;
        /// <summary>
        /// Returns the serialized list instance, so edits through it change this object's data.
        /// </summary>
        public List<Materials> Pmaterials {get { return materials; }}
    }
}
