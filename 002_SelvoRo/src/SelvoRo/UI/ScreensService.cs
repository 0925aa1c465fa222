/*
 * Manages the app's screens: it creates a UI root that survives scene loads, builds each screen
 * type once through the injected factory, and caches that instance for reuse. GoTo hides the
 * current screen behind the overlay fade, shows the target and records it in a history list.
 * GoToPreviousScreen walks back through that history. Init must run before the first screen is
 * built, because the resource path for a screen comes from the stored root. Without Init the root
 * is null, so the path is just "/" followed by the type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace SelvoRo.UI
{
    /// <summary>
    /// Сервис управления экранами
    /// </summary>
    public class ScreensService
    {
        /// <summary>
        /// Holds screens in the order they were entered. Consecutive duplicates are skipped, and
        /// the list keeps at most 100 entries; see PutScreenInHistory.
        /// </summary>
        private readonly List<BaseScreen> history = new List<BaseScreen>();

        /// <summary>
        /// Holds one instance per exact screen type. A screen is created on first request and
        /// reused afterwards, so its state carries over between visits.
        /// </summary>
        private readonly Dictionary<Type, BaseScreen> screensCache = new Dictionary<Type, BaseScreen>();

        private readonly IFactory<string, BaseScreen> screensFactory;

        private BaseScreen currentScreen;

        private readonly Transform uiRoot;

        private string resourcesRoot;

        public LoadingWithTextScreen loading_screen;

        public Transform Root
        {
            get
            {
                return uiRoot;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ScreensService(IFactory<string, BaseScreen> screensFactory)
        {
            this.screensFactory = screensFactory;
            GameObject UIRoot = new GameObject("UIRoot");
            // Marking the root as persistent also keeps every screen parented under it alive
            // across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(UIRoot);
            this.uiRoot = UIRoot.transform;
        }

        /// <summary>
        /// Инициализацию пути подгрузки экранов
        /// </summary>
        public void Init(string resourcesRoot)
        {
            this.resourcesRoot = resourcesRoot;
        }

        /// <summary>
        /// Показывает экран
        /// </summary>
        public async Task<T> ShowScreen<T>() where T : BaseScreen
        {
            var screenController = GetOrCreateScreen<T>();
            screenController.Show();

            return screenController;
        }

        /// <summary>
        /// Перейти на указанный экран
        /// </summary>
        public async Task<T> GoTo<T>(bool use_fader = true) where T : BaseScreen
        {
            if (currentScreen != null)
            {
                // Asking for the screen already shown returns it at once, with no fade, no
                // Hide/Show and no history entry.
                var sameScreen = currentScreen as T;
                if (sameScreen != null)
                {
                    return sameScreen;
                }

                if (use_fader)
                    await Overlay.FadeIn();

                await currentScreen.Hide();
            }

            currentScreen = GetOrCreateScreen<T>();
            await currentScreen.Show();

            PutScreenInHistory();

            if (use_fader)
                await Overlay.FadeOut();

            return currentScreen as T;
        }

        /// <summary>
        /// Перейти на предыдущий экран
        /// </summary>
        public async Task GoToPreviousScreen()
        {
            if (currentScreen == null) return;
            // This also returns when history is empty, because All is true on an empty list.
            if (history.All(x => x == currentScreen)) return;
            await Overlay.FadeIn();

            // The last history entry that is not the current screen becomes the target.
            var previous = history.ToList().Last(x => x != currentScreen);
            // The last entry is normally the current screen, pushed there by GoTo. For example,
            // with history [A, B, C] and current C, the target is B, history becomes [A, B] and B
            // is shown.
            history.RemoveAt(history.Count - 1);

            await currentScreen.Hide();
            currentScreen = previous;
            await currentScreen.Show();

            await Overlay.FadeOut();
        }

        public BaseScreen GetPreviousScreen()
        {
            if (currentScreen == null) return null;

            // Uses the same lookup as GoToPreviousScreen but leaves history unchanged.
            return history.ToList().LastOrDefault(x => x != currentScreen);
        }

        public BaseScreen GetCurrentScreen()
        {
            return currentScreen;
        }

        /// <summary>
        /// Очищает историю экранов
        /// </summary>
        public void ClearHistory()
        {
            history.Clear();
        }

        /// <summary>
        /// Возвращает или создает и возвращает экран
        /// </summary>
        private T GetOrCreateScreen<T>() where T : BaseScreen
        {
            var screenType = typeof(T);
            if (screensCache.ContainsKey(screenType))
                return screensCache[screenType] as T;

            // For example, with root "Screens" and type TrainListScreen, the factory receives
            // "Screens/TrainListScreen".
            var path = resourcesRoot + "/" + screenType.Name;
            var screen = screensFactory.Create(path);
            screen.gameObject.transform.SetParent(uiRoot);
            screensCache[screenType] = screen;

            return screen as T;
        }

        /// <summary>
        /// Сохраняет экран в историю
        /// </summary>
        private void PutScreenInHistory()
        {
            // Skips re-adding the screen already at the end. When the 101st entry arrives, the
            // oldest one is dropped.
            if (history.Count == 0 || history.Last() != currentScreen)
                history.Add(currentScreen);

            if (history.Count > 100)
                history.RemoveAt(0);
        }
    }
}
