using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image drawn only where the stencil value differs from the mask, inverting a normal mask.
/// </summary>
public class InvertedMaskImage : Image
{
    public override Material materialForRendering
    {
        get
        {
            // A new material is created on every access of this getter.
            Material material = new Material(base.materialForRendering);
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return material;
        }
    }
}
