// Stand-in for UnityEngine: LayerMask and the project's layer table.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] Names = new string[]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Ground", "IgnorePlayerCollision", "OnlyGround", "2dvls",
        };

        /// <summary>
        /// Scripts cannot read or set this value directly; only the int conversions reach it.
        /// Unity's LayerMask has a public value property.
        /// </summary>
        internal int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.value = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return System.Array.IndexOf(Names, layerName);
        }
    }
}
