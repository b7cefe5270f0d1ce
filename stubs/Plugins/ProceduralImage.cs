// Stand-in for the procedural-image plug-in's corner modifier base and its ID attribute.
using System;

namespace UnityEngine.UI.ProceduralImage
{
    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        public abstract Vector4 CalculateRadius(Rect imageRect);
    }

    public class ModifierIDAttribute : Attribute
    {
        public ModifierIDAttribute(string name) { }
    }
}
