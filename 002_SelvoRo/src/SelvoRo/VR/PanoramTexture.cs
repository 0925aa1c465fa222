/*
 * Pairs a VR unit with a loaded texture and its quality level; the fields stay public and can be
 * changed.
 */
using UnityEngine;

namespace SelvoRo.VR
{
    public class PanoramTexture
    {
        public VRUnit unit;
        public Texture texture;
        public TextureQuality quality;

        public PanoramTexture(VRUnit unit, Texture texture, TextureQuality quality)
        {
            this.unit = unit;
            this.texture = texture;
            this.quality = quality;
        }
    }
}
