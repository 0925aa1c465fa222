/*
 * Cross-fades the shared material of a panorama sphere from one panorama to another. For each of
 * the two units it loads a texture, binds it to a shader slot together with that unit's rotation
 * offset, and then tweens a lerp property from 0 to 1. The first load uses an 8K image only when
 * one is already cached, and otherwise a 2K image. SetHighresTextures later swaps any 2K slot for
 * the 8K image, so it reads the records that LerpUnits fills and needs LerpUnits to have run
 * first. Reset clears those records and unbinds both textures.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using SelvoRo.Content;
using UnityEngine;
using Zenject;

namespace SelvoRo.VR {
    public class FlipSphere : MonoBehaviour {
        [SerializeField] private Renderer vrSphera;

        /// <summary>
        /// Property names are hashed once for the type, so each SetTexture or SetFloat call avoids
        /// a string lookup; the names must match the shader's properties.
        /// </summary>
        private static readonly int firstPanoramaTextureId = Shader.PropertyToID("firstPanoramaTexture");
        private static readonly int secondPanoramaTextureId = Shader.PropertyToID("secondPanoramaTexture");

        private static readonly int firstRotationOffsetId = Shader.PropertyToID("firstRotationOffset");
        private static readonly int secondRotationOffsetId = Shader.PropertyToID("secondRotationOffset");

        private static readonly int lerpValueId = Shader.PropertyToID("lerpValue");

        /// <summary>
        /// Taken from sharedMaterial, so every change below shows on every renderer that shares
        /// this material.
        /// </summary>
        private Material material;
        private ContentService contentService;

        private Tween tween;
        
        /// <summary>
        /// Records of what is bound to the first and second slot: unit, texture and quality. They
        /// are null before the first LerpUnits call and after Reset.
        /// </summary>
        private PanoramTexture currentTexture1;
        private PanoramTexture currentTexture2;

        [Inject]
        public void Construct(ContentService contentService)
        {
            this.contentService = contentService;

            material = vrSphera.sharedMaterial;
        }
        
        /// <summary>
        /// Picks the 8K photo only when the cache check reports it present and otherwise loads the
        /// 2K photo. The quality is tagged on the record so SetHighresTextures knows which slots to
        /// upgrade.
        /// </summary>
        private async Task<PanoramTexture> GetFastestAvailableTexture(VRUnit unit)
        {
            if (contentService.HasCachedTexture(unit.Photo8K, true))
            {
                Texture2D texture = await contentService.GetTexture(unit.Photo8K, false);
                return new PanoramTexture(unit, texture, TextureQuality.Texture8K);
            }
            Texture2D texture2 = await contentService.GetTexture(unit.Photo2K, false);
            return new PanoramTexture(unit, texture2, TextureQuality.Texture2K);
        }

        public async Task LerpUnits(VRUnit unit1, VRUnit unit2, float duration = 1f)
        {
            // Skips the work only when the same pair is bound in the same order; a swapped pair
            // (B, A) after (A, B) still reloads and fades again.
            if (currentTexture1 != null && currentTexture2 != null && unit1.PanoramaId == currentTexture1.unit.PanoramaId && unit2.PanoramaId == currentTexture2.unit.PanoramaId)
                return;
                
            // Kill(true) completes the running fade first, so its OnKill pins lerp to 1 before the
            // new textures replace the old ones.
            if (tween != null)
                tween.Kill(true);

            // The loads run one after another; the second starts only after the first has
            // finished.
            currentTexture1 = await GetFastestAvailableTexture(unit1);
            currentTexture2 = await GetFastestAvailableTexture(unit2);

            material.SetTexture(firstPanoramaTextureId, currentTexture1.texture);
            material.SetTexture(secondPanoramaTextureId, currentTexture2.texture);

            // A missing divergence angle becomes an offset of 0.
            material.SetFloat(firstRotationOffsetId, unit1.DivergenceAngleWithGeoposition.GetValueOrDefault());
            material.SetFloat(secondRotationOffsetId, unit2.DivergenceAngleWithGeoposition.GetValueOrDefault());

            // Starting at 0 shows the first panorama in full, and DOFloat then animates toward the
            // second over duration seconds.
            material.SetFloat(lerpValueId, 0f);

            tween = material.DOFloat(1f, lerpValueId, duration);

            // Whether the fade finishes or is killed early, lerp ends at 1, so the second panorama
            // is left fully shown.
            tween.OnKill(() => material.SetFloat(lerpValueId, 1f));
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it or see its exceptions.
        /// </summary>
        public async void SetHighresTextures()
        {
            // The ids are captured before any await so that, after each slow load, the code can
            // tell whether LerpUnits or Reset replaced the record meanwhile.
            var startTextureId1 = currentTexture1.unit.PanoramaId;
            var startTextureId2 = currentTexture2.unit.PanoramaId;

            if (currentTexture1.quality == TextureQuality.Texture2K)
            {
                currentTexture1.texture = await contentService.GetTexture(currentTexture1.unit.Photo8K, false);

                // The texture field is replaced before this check, so only the material binding
                // and quality flag depend on the panorama still being the same one (and on no
                // Reset meanwhile).
                if (currentTexture1?.unit.PanoramaId == startTextureId1)
                {
                    currentTexture1.quality = TextureQuality.Texture8K;
                    material.SetTexture(firstPanoramaTextureId, currentTexture1.texture);
                }
            }

            // The null-conditional guards against Reset having cleared the record during the first
            // upgrade's await.
            if (currentTexture2?.quality == TextureQuality.Texture2K)
            {
                currentTexture2.texture = await contentService.GetTexture(currentTexture2.unit.Photo8K, false);

                if (currentTexture2?.unit.PanoramaId == startTextureId2)
                {
                    currentTexture2.quality = TextureQuality.Texture8K;
                    material.SetTexture(secondPanoramaTextureId, currentTexture2.texture);
                }
            }
        }
        
        /// <summary>
        /// Clearing the records means the next LerpUnits call never takes its early return. This
        /// method does not stop a fade that is running.
        /// </summary>
        public void Reset()
        {
            currentTexture1 = null;
            currentTexture2 = null;

            material.SetTexture(firstPanoramaTextureId, null);
            material.SetTexture(secondPanoramaTextureId, null);
        }

        private void OnDisable()
        {
            // Nothing to complete if no cross-fade has ever started.
            tween?.Complete();
        }
    }
}
