using Game.Common;
using UnityEngine;

namespace Game.Settings
{
    /// <summary>
    /// Base class for storing game data
    /// Uses fields with serialize attribute
    /// Allows to get class instances from global link
    /// </summary>
    [BaseInfo]
    public abstract class Info<TypeName> : MultitonBehaviour<object, TypeName> where TypeName : Info<TypeName>
    {
        /// <summary>
        /// For BD tables -- only for Rank table!!
        /// </summary>
        [MultitoneId]
        private int id;

        /// <summary>
        /// For BD table -- only for Rank table!!
        /// </summary>
        public int Id { get { return this.id; } }

        protected Info()
        {

        }
    }
}
