/*
 * Map marker for a service location. Its label is the localized text looked up by the lower-cased
 * serviceType name. After a map loads, it registers with the maps service and hides its child
 * sprites instantly. Select shows or hides the selected highlight.
 */
using DG.Tweening;
using SelvoRo.Excursions;
using SelvoRo.Exhibits;
using SelvoRo.Localization;
using SelvoRo.UI.Desktop;
using System;
using UnityEngine;

namespace SelvoRo.Maps
{
    public class MapSpecialObject : MapObject
    {
        SpriteRenderer[] spritesToFade => GetComponentsInChildren<SpriteRenderer>();
        [SerializeField] GameObject selected;
        [SerializeField] ServiceType serviceType;
        bool isFading = false;

        [Zenject.Inject]
        public void Construct(LocalizationService localization)
        {
            var labelName = localization.GetText(serviceType.ToString().ToLower());

            MapInfo.LabelName = labelName;
            MapInfo.Description = string.Empty;

            // mapsService must already have been set by the base Construct when this runs.
            mapsService.OnMapLoaded.AddListener(() => { 
                AddSelfToMapsService(); 
                FadeAlpha(0f, 0f); 
            });
        }

        void FadeAlpha(float alpha, float time)
        {
            // A fade requested while another is running is dropped. The flag clears when any
            // sprite's tween completes.
            if (isFading) return;
            isFading = true;
            foreach (var sp in spritesToFade)
            {
                sp.DOFade(alpha, time)
                .OnComplete(() => { isFading = false; });
            }
        }

        public override void Select(int id, MapObjectType type, bool active)
        {
            if (id == mapInfo.Id && type == mapInfo.Type)
            {
                selected.SetActive(active);
            }
        }
    }
}
