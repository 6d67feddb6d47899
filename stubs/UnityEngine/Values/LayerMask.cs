// Stand-in for Unity's LayerMask: a layer bit mask value and the project's layer name table.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] mNames = new string[32];

        /// <summary>
        /// Layer names are fixed here, unlike Unity, which takes them from the project's tag and
        /// layer settings.
        /// </summary>
        static LayerMask()
        {
            mNames[0] = "Default";
            mNames[1] = "TransparentFX";
            mNames[2] = "Ignore Raycast";
            mNames[4] = "Water";
            mNames[5] = "UI";
            mNames[8] = "LittleMap";
        }

        private int mMask;

        public int value { get => mMask; set => mMask = value; }

        public static implicit operator int(LayerMask mask) => mask.mMask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { mMask = intVal };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? mNames[layer] ?? "" : "";

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (mNames[i] != null && mNames[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
