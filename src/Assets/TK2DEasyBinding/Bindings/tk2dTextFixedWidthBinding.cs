/*
 * Text binding that narrows the text along x so it is never wider than fixedWidthText would be at
 * the original scale.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public class tk2dTextFixedWidthBinding : tk2dTextBinding
    {
        public string fixedWidthText;
        private UnityEngine.Vector3? initialScale;

        public override void Set(object value)
        {
            base.Set(value);
            // Each text shrinks from the first scale, and a text that fits gets it back.
            if (initialScale == null) initialScale = textMesh.scale;
            textMesh.scale = initialScale.Value;

            var fixedSize = textMesh.GetEstimatedMeshBoundsForString(fixedWidthText).size.x;
            var realSize = textMesh.GetEstimatedMeshBoundsForString(textMesh.text).size.x;
            if (realSize > fixedSize)
            {
                var prevScale = textMesh.scale;
                // Example: a fixed width of 100 and a text width of 150 at scale 1 give koef 0.667
                // and an x scale of 0.667; y and z are left as they are.
                var koef = fixedSize/realSize;
                var newScale = prevScale.x*koef;
                textMesh.scale = new UnityEngine.Vector3(newScale, prevScale.y, prevScale.z);
            }
        }
    }
}
