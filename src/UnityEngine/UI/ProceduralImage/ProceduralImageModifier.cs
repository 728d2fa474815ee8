/*
 * Provides pieces for shaping procedural UI images. A class attribute holds a modifier name. A
 * struct of image measurements clamps its inputs. An abstract component, limited to one per
 * GameObject, finds its sibling Graphic on first use and leaves subclasses to compute a Vector4
 * radius from the image rectangle.
 */
using System;
using UnityEngine;

namespace UnityEngine.UI.ProceduralImage {
    [AttributeUsage (AttributeTargets.Class)]
    public class ModifierID : System.Attribute {
        string name;
        public ModifierID (string name) { this.name = name; }
        public string Name { get { return name; } }
    }
    public struct ProceduralImageInfo {
        public float width, height;
        public float fallOffDistance;
        public Vector4 radius;
        public float borderWidth;
        public float pixelSize;
        /// <summary>
        /// Width and height become absolute values, so -40 gives 40. Fall-off, border and pixel
        /// size are floored at zero, and radius passes through unchanged.
        /// </summary>
        public ProceduralImageInfo (float width, float height, float fallOffDistance, float pixelSize, Vector4 radius, float borderWidth) {
            this.width = Mathf.Abs (width);
            this.height = Mathf.Abs (height);
            this.fallOffDistance = Mathf.Max (0, fallOffDistance);
            this.radius = radius;
            this.borderWidth = Mathf.Max (borderWidth, 0);
            this.pixelSize = Mathf.Max (0, pixelSize);
        }
    }
    [DisallowMultipleComponent]
    public abstract class ProceduralImageModifier : MonoBehaviour {
        protected Graphic graphic;
        protected Graphic _Graphic {
            get {
                // The lookup result is cached, but it is searched again on each access while no
                // Graphic is found.
                if (graphic == null) graphic = GetComponent<Graphic> ();
                return graphic;
            }
        }

        public abstract Vector4 CalculateRadius (Rect imageRect);
    }
}
