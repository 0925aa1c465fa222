using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image drawn only where the stencil value differs from the mask, inverting a normal mask.
/// </summary>
public class InvertedMaskImage : Image
{
    private Material baseMaterial, invertedMaterial;

    public override Material materialForRendering
    {
        get
        {
            // The copy is made again only when the base material changes; the old one is freed.
            var source = base.materialForRendering;
            if (invertedMaterial == null || source != baseMaterial)
            {
                if (invertedMaterial != null) Destroy(invertedMaterial);
                baseMaterial = source;
                invertedMaterial = new Material(source);
                invertedMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            }
            return invertedMaterial;
        }
    }
}
