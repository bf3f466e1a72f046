// Stand-in for Unity's LayerMask: the project's layer names and their indices.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_Names = CreateNames();

        /// <summary>
        /// Layer names are fixed in this stub; Unity reads them from the project's layer settings.
        /// </summary>
        private static string[] CreateNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Char0";
            names[9] = "Char1";
            names[10] = "AI Collider";
            names[11] = "Clickable";
            return names;
        }

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(s_Names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < s_Names.Length ? s_Names[layer] ?? string.Empty : string.Empty;
        }
    }
}
