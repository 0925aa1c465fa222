using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image drawn only where the stencil value differs from the mask, inverting a normal mask.
/// </summary>
public class InvertedMaskImage : Image
{
    private Material baseMaterial, material;

    public override Material materialForRendering
    {
        get
        {
            // The copy is made again only when the base material changes; the old one is freed.
            var source = base.materialForRendering;
            if (material == null || source != baseMaterial)
            {
                if (material != null) Destroy(material);
                baseMaterial = source;
                material = new Material(source);
                material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            }
            return material;
        }
    }
}
