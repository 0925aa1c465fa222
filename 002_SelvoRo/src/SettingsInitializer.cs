/*
 * Registers the app's adjustable settings on Awake and then marks the settings registry as
 * initialized; the settings are gallery swipe thresholds, interface toggles, a scene reset timeout
 * and cache actions. The cache actions reload exhibit and panorama data, prefetch exhibit and
 * panorama textures, or fetch bundles for exhibits with 3D models. Each action reports progress
 * through the overlay's info text and hides it when done. Textures load through fire-and-forget
 * calls that share a pending counter, and the caller polls that counter to wait for each batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelvoRo.Common;
using SelvoRo.Content;
using SelvoRo.Desktop;
using SelvoRo.Exhibits;
using SelvoRo.VR;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

public class SettingsInitializer : MonoBehaviour
{
	[SerializeField] List<EnumSettingValue> refMaps;
    [Inject] ContentService contentService;
    [Inject] ExhibitsService exhibitsService;
    [Inject] VRTourManager vrTourManager;

	void Awake()
	{
		// Each registration gives a key, a display name, a group and a hint; integer and boolean
		// entries also carry a default, and action entries carry the method to run.
		Settings.RegisterSetting(new IntSettingAttributes("swipeVelocityThreshold",
			verboseName: "Чувствительность свайпа", group: "Фотогалерея",
			hint: "Насколько нужно сместить изображение, чтобы инициировать смену страницы", defaultValue: 7));
		
		Settings.RegisterSetting(new IntSettingAttributes("fastSwipeThreshold", 
			verboseName: "Инерция", group: "Фотогалерея", 
			hint: "Скорость с которой будет пролистываться страница до остановки",defaultValue: 7));
		
		Settings.RegisterSetting(new IntSettingAttributes("swipeDeltaThreshold", 
			verboseName: "Минимальное смещение", group: "Фотогалерея", 
			hint: "На сколько нужно сместить изображение чтобы оно не вернулось в начальное положение",defaultValue: 1));
		
		Settings.RegisterSetting(new BooleanSettingAttributes("show3DSlider",
			verboseName: "Вкл. переход из 3D в карточку экспоната", group: "Интерфейс",
			hint: "Отображает верхний слайдер в 3D просмотре",defaultValue: true));
		
		Settings.RegisterSetting(new BooleanSettingAttributes("show3DCharacteristics",
			verboseName: "Вкл. характеристики в 3D просмотре", group: "Интерфейс",
			hint: "Отображает левую панель характеристик в 3D просмотре",defaultValue: true));
		
		// With the default of 0 the reset stays off, as the hint states.
		Settings.RegisterSetting(new IntSettingAttributes("sceneResetterTimeout",
			verboseName: "Таймаут сброса сцены", group: "Сцена",
			hint: "Время в секундах после которого приложение сбрасывается на стартовый экран. 0 - выкл.",defaultValue: 0));
        
		Settings.RegisterSetting(new BooleanSettingAttributes("dlcToggle",
			verboseName: "Отображать DLC", group: "Интерфейс", hint: "",defaultValue: false));
       
        Settings.RegisterSetting(new ActionSettingAttributes("openCacheFolder",
	        verboseName: "Показать в папке", group: "Кэш", hint: "", action: OpenCacheFolder));
       
        Settings.RegisterSetting(new ActionSettingAttributes("updateAllCache",
	        verboseName: "Обновить всё", group: "Кэш", hint: "", action: UpdateAllCache));
       
        Settings.RegisterSetting(new ActionSettingAttributes("updateDataCache",
	        verboseName: "Обновить данные", group: "Кэш", hint: "",action: UpdateDataCache));
       
        Settings.RegisterSetting(new ActionSettingAttributes("updateTexturesCache",
	        verboseName: "Обновить изображения/панорамы", group: "Кэш", hint: "", action: UpdateTexturesCache));
       
        Settings.RegisterSetting(new ActionSettingAttributes("updateBundlesCache",
	        verboseName: "Обновить бандлы", group: "Кэш", hint: "", action: UpdateBundlesCache));

        Settings.MarkAsInitialized();
	}
    
    void OpenCacheFolder()
    {
	    Application.OpenURL("file://" + Application.persistentDataPath);
    }

    /// <summary>
    /// Runs the data, texture and bundle refreshes in that order, so textures and bundles are
    /// gathered from the freshly reloaded exhibit lists.
    /// </summary>
    private async Task UpdateAllCache()
    {
	    await UpdateDataCache();
	    await UpdateTexturesCache();
	    await UpdateBundlesCache();
    }

    private async Task UpdateDataCache()
    {
	    // Cached data is cleared first so the calls below fetch it again; the info text stays up
	    // until panorama data has loaded.
	    contentService.ClearCachedData();
	    Overlay.SetInfoText("Обновление данных экспонатов");
	    await exhibitsService.UpdateExhibitsShortInfo();
	    await exhibitsService.UpdateExhibitsFullInfo();
	    await exhibitsService.GetExhibitGroups(true);
	    await vrTourManager.LoadAllPanoramaData();
	    Overlay.HideInfoPanel();
    }

    /// <summary>
    /// Counts LoadTexture calls whose download has started but not finished; UpdateTexturesCache
    /// polls it to wait for each batch.
    /// </summary>
    int pendingTextureCount;

    async void LoadTexture(string path)
    {
	    // Paths already cached return before the counter changes, so they never hold up the wait
	    // loops.
	    if (contentService.HasCachedTexture(path, false)) return;
	    pendingTextureCount++;
	    await contentService.GetTexture(path, true);
	    pendingTextureCount--;
    }

    async Task UpdateTexturesCache()
    {
	    var infos = exhibitsService.ShortExhibits.ToArray();
	    // Resets the counter before any texture is started.
	    pendingTextureCount = 0;
	    var j = 1;
	    Overlay.SetInfoText("Загрузка текстур экспонатов: подождите");
	    foreach (var info in infos)
	    {
		    var exhibit = exhibitsService.Exhibits[info.Id];
		    
		    LoadTexture(info.Icon);

		    if (exhibit.BlueprintsInfos != null)
		    {
			    foreach (var photoInfo in exhibit.BlueprintsInfos)
			    {
				    LoadTexture(photoInfo.PhotoPathFullRes);
			    }
		    }   
		    
		    if (exhibit.PhotosInfos != null)
		    {
			    foreach (var photoInfo in exhibit.PhotosInfos)
			    {
				    LoadTexture(photoInfo.PhotoPathFullRes);
			    }
		    }  
		    
		    if (exhibit.HistoricalPhotosInfos != null)
		    {
			    foreach (var photoInfo in exhibit.HistoricalPhotosInfos)
			    {
				    LoadTexture(photoInfo.PhotoPath);
			    }
		    }  
		    
		    if (exhibit.POIInfos != null)
		    {
			    foreach (var poiInfo in exhibit.POIInfos)
			    {
				    if (poiInfo.Photos != null)
				    {
					    foreach (var photoInfo in poiInfo.Photos)
					    {
						    LoadTexture(photoInfo.PhotoPath);
					    }
				    }
			    }
		    }
            
		    // Polls every 10 ms until this exhibit's textures have finished, so only one exhibit's
		    // batch downloads at a time. With 3 exhibits the text reads 1/3 once the first batch
		    // completes.
		    while (pendingTextureCount != 0)
		    {
			    await Task.Delay(10);
		    }
            Overlay.SetInfoText($"Загрузка текстур экспонатов: {j}/{infos.Length}");
            j++;
	    }

	    await vrTourManager.LoadAllPanoramaData();
	    // The counter restarts at 0 and is incremented before the text, so panorama progress also
	    // starts at 1.
	    j = 0;
	    foreach (var vrUnit in vrTourManager.AllPanoramas)
	    {
		    // Both the 2K and the 8K image of each panorama are fetched before the next panorama
		    // starts.
		    LoadTexture(vrUnit.Photo2K);
		    LoadTexture(vrUnit.Photo8K);
		        
		    while (pendingTextureCount != 0)
		    {
			    await Task.Delay(10);
		    }
            j++;
            Overlay.SetInfoText($"Загрузка панорам: {j}/{vrTourManager.AllPanoramas.Length}");
	    }
	    Overlay.HideInfoPanel();
    }

    async Task UpdateBundlesCache()
    {
	    // Only exhibits whose Has3DModel is true contribute their ArPlane GameObjectName; the
	    // bundles are then fetched one at a time.
	    var gameObjectNames = exhibitsService.ShortExhibits.ToArray().Select(g => exhibitsService.Exhibits[g.Id])
		    .Where(l => l.Has3DModel).Select(p => p.ArPlane.GameObjectName).ToArray();
	    var i = 0;
	    foreach (var gameObjectName in gameObjectNames)
	    {
		    await TrainsBundle.GetTrainByName(gameObjectName);
		    // Unloads unreferenced assets after each bundle so memory does not build up across the
		    // loop.
		    Resources.UnloadUnusedAssets();
		    i++;
		    Overlay.SetInfoText($"Загрузка бандлов: {i}/{gameObjectNames.Length}");
	    }
	    Overlay.HideInfoPanel();
    }
}
