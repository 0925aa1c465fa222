/*
 * Lists the current exhibit's specification rows as CharacteristicsView prefabs in a grid and
 * fades itself out when the back button is pressed. Show removes existing views, creates one per
 * main row (a null list counts as empty) and then one per extended row. Grid spacing is 40 by 60
 * unless there are 20 or more extended rows, when the vertical gap is 0. Hide fades the
 * CanvasGroup alpha from 1 to 0 over 0.5 seconds and then deactivates the object; Show sets
 * neither alpha nor active state.
 */
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using SelvoRo.Common;
using SelvoRo.Exhibits;
using SelvoRo.Train;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI
{
    [UsedImplicitly]
    public class TrainCharacteristicsScreen : MonoBehaviour
    {
        [SerializeField] private Button backButton;
        [SerializeField] private CharacteristicsView characteristicsPrefab;
        [SerializeField] private Transform content;

        private ExhibitsService exhibitsService;
        private PrefabCreator prefabFactory;
        
        private BaseScreen previousScreen;
        
        [Inject]
        public void Construct(ExhibitsService exhibitsService, ScreensService screensService, PrefabCreator prefabFactory, VR.VRTourManager vrTourManager)
        {
            this.prefabFactory = prefabFactory;
            this.exhibitsService = exhibitsService;
            backButton.onClick.AddListener(Hide);
        }

        public void Show()
        {
            // Existing views are collected before any new one is created, so only old views are
            // destroyed.
            var views = content.GetComponentsInChildren<CharacteristicsView>();

            foreach (var view in views)
            {
                // Destroy takes effect at the end of the frame, so the old views remain children
                // while the new ones are added.
                Destroy(view.gameObject);
            }

            foreach (var spec in exhibitsService.CurrentExhibit.MainSpecification ?? new List<CharacteristicPair>())
            {
                prefabFactory.Create(characteristicsPrefab, content, spec);
            }

            // An exhibit without extended rows gets the 60-unit gap too.
            content.GetComponent<GridLayoutGroup>().spacing = new Vector2(40, 60);

            if (exhibitsService.CurrentExhibit.ExtendedSpecification != null)
            {
                foreach (var spec in exhibitsService.CurrentExhibit.ExtendedSpecification)
                {
                    prefabFactory.Create(characteristicsPrefab, content, spec);
                }

                // For example, 19 extended rows keep the 60 gap, while 20 or more drop it to 0.
                if (exhibitsService.CurrentExhibit.ExtendedSpecification.Count < 20)
                {
                    content.GetComponent<GridLayoutGroup>().spacing = new Vector2(40, 60);
                }
                else
                {
                    content.GetComponent<GridLayoutGroup>().spacing = new Vector2(40, 0);
                }
            }
        }

        public void Hide()
        {
            var alpha = 1f;
            // The fade always starts from 1, whatever the current alpha.
            var tween = DOTween.To(() => alpha, v => alpha = v, 0, 0.5f);
            tween.onUpdate += () =>
            {
                GetComponent<CanvasGroup>().alpha = alpha;
            };
            tween.onComplete += () =>
            {
                gameObject.SetActive(false);
            };
        }
    }
}
