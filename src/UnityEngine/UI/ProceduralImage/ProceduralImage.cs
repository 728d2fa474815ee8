namespace UnityEngine.UI.ProceduralImage {
    /// <summary>
    /// An Image whose corner radii come from the ProceduralImageModifier on its object, kept with
    /// its size, border and fall-off in Info whenever its vertices are set dirty or its size
    /// changes.
    /// </summary>
    public class ProceduralImage : Image {
        [SerializeField] private float borderWidth;
        [SerializeField] private float falloffDistance = 1;
        private ProceduralImageModifier modifier;

        public ProceduralImageInfo Info { get; private set; }

        public float BorderWidth {
            get { return borderWidth; }
            set { borderWidth = value; SetVerticesDirty (); }
        }

        public float FalloffDistance {
            get { return falloffDistance; }
            set { falloffDistance = value; SetVerticesDirty (); }
        }

        protected ProceduralImageModifier Modifier {
            get {
                if (modifier == null) modifier = GetComponent<ProceduralImageModifier> ();
                return modifier;
            }
        }

        public override void SetVerticesDirty () {
            base.SetVerticesDirty ();
            // With no sprite of its own the image still needs one for the modifiers to run.
            if (sprite == null) sprite = EmptySprite.Get ();

            Rect rect = rectTransform.rect;
            Vector4 radius = Modifier != null ? Modifier.CalculateRadius (rect) : Vector4.zero;
            // One pixel per unit: there is no canvas scaling.
            Info = new ProceduralImageInfo (rect.width, rect.height, falloffDistance, 1, radius, borderWidth);
        }

        protected override void OnRectTransformDimensionsChange () {
            base.OnRectTransformDimensionsChange ();
            SetVerticesDirty ();
        }
    }
}
