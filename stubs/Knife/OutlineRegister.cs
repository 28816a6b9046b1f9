// Stand-in for Knife.PostProcessing.OutlineRegister (Knife post-processing asset): marks its renderer for the outline
// (shown while enabled); SetDirty hands the tint to the renderer's property block. Nothing is drawn.
using UnityEngine;

namespace Knife.PostProcessing
{
    public class OutlineRegister : MonoBehaviour
    {
        public Color OutlineTint { get; set; } = Color.white;

        public void SetDirty()
        {
            Renderer renderer = GetComponent<Renderer>();
            if (!renderer) return;
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            block.SetColor("_OutlineColor", OutlineTint);
            renderer.SetPropertyBlock(block);
        }
    }
}
