/*
 * Image carousel that registers itself in PhotoGalleryService under a per-instance GUID while it
 * holds photos. Fill stores the photo info and runs Init, which drops any earlier registration,
 * hides the carousel when there are no photos, and otherwise registers, sets pagination visibility
 * and adds one image per photo. GetInfo and SetupMain hand the photos and current page to the
 * service. Swipe thresholds are read from Settings on every enable.
 */
using System;
using SelvoRo.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Zenject;

namespace SelvoRo.UI
{
    public class PhotoCarousel : ImagesHorizontalScrollSnap
    {

        [SerializeField] private RectTransform self;
        [SerializeField] private string titleIndex;
        [SerializeField] private bool isShowPagination;

        private PhotoInfo[] photoInfos;
        private PhotoGalleryService photoGalleryService;
        /// <summary>
        /// A new GUID per instance lets several carousels be registered at once without key
        /// clashes.
        /// </summary>
        private readonly string uid = Guid.NewGuid().ToString();

        /// <summary>
        /// Ensures Clear unregisters only once and Init never registers the same key twice.
        /// </summary>
        private bool isRegistered;

        public UnityEvent OnTap = new UnityEvent();

        [HideInInspector]
        public bool IsFullRes = true;

        [Inject]
        public void Construct(PhotoGalleryService photoGalleryService, [InjectOptional] UnityEvent OnHide)
        {
            this.photoGalleryService = photoGalleryService;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            FastSwipeThreshold = Settings.Get<int>("fastSwipeThreshold");
            SwipeVelocityThreshold= Settings.Get<int>("swipeVelocityThreshold");
            SwipeDeltaThreshold= Settings.Get<int>("swipeDeltaThreshold");
        }
        
        public void SetupMain()
        {
            // The carousel must be registered first; the service looks it up by this key.
            photoGalleryService.SetupGallery(uid);
        }

        public PhotoGalleryInfo GetInfo()
        {
            return new PhotoGalleryInfo(uid, titleIndex, photoInfos, CurrentPage);
        }

        public void Fill(PhotoInfo[] photos)
        {
            photoInfos = photos;
            Init();
        }

        protected override void Init()
        {
            // Refilling first removes the old items and registration, so RegisterGallery's Add
            // never sees the key twice.
            if (isRegistered) Clear();
            
            if (photoInfos == null || photoInfos.Length == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            photoGalleryService.RegisterGallery(uid, this);
            isRegistered = true;
            
            // One photo hides the pagination; more than one shows it only when isShowPagination is
            // set, otherwise it is left as it was.
            if (photoInfos.Length == 1)
            {
                Pagination.gameObject.SetActive(false);
            }
            else if (isShowPagination)
            {
                Pagination.gameObject.SetActive(true);
            }

            gameObject.SetActive(true);
            // base.Init creates the loader that AddImageItem calls into.
            base.Init();
            for (var i = 0; i < photoInfos.Length; i++)
            {
                if (IsFullRes)
                {
                    // With IsFullRes, an empty full-resolution path falls back to the regular
                    // path.
                    if (string.IsNullOrEmpty(photoInfos[i].PhotoPathFullRes))
                    {
                        AddImageItem(photoInfos[i].PhotoPath);
                    }
                    else
                    {
                        AddImageItem(photoInfos[i].PhotoPathFullRes);
                    }
                }
                else
                {
                    AddImageItem(photoInfos[i].PhotoPath);
                }

            }

            // Pagination is laid out only when it is visible.
            if (Pagination.activeSelf)
            {
                SetupPagination();
            }

            
            LayoutRebuilder.ForceRebuildLayoutImmediate(self);
        }
        
        public override void Clear()
        {
            if (!isRegistered) return;
            base.Clear();
            
            photoGalleryService.UnregisterGallery(uid);
            isRegistered = false;
        }
        
        public override void OnPointerClick(PointerEventData eventData)
        {
            // A tap is ignored during a drag or when the pointer delta exceeds 100 units.
            if (eventData.dragging) return;
            if (eventData.delta.magnitude > 100) return;

            OnTap.Invoke();
        }

    }
}
