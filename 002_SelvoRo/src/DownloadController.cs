/*
 * Downloads, unpacks, launches and removes a separate program under the app's persistent data
 * folder, and drives one button's icons and a progress fill. DownloadOrCancel is the entry point.
 * Download recreates the target folder, streams a zip into it, unpacks it on a Unity job and
 * records completion in PlayerPrefs under target_app_key. Cancel aborts through a
 * CancellationTokenSource and restores the idle icons. The PlayerPrefs flag behind is_installed
 * decides what Awake shows and whether Run launches, and Reset and InvokeDeletion clear it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.UI;

public class DownloadController : MonoBehaviour
{
    [SerializeField] private YesNoDialog dialog;

    [SerializeField] private Button downloadButton;
    [SerializeField] private Image downloadImage, cancelImage, defaultImage, installImage;
    [SerializeField] private Image filler;

    [SerializeField] private TMP_Text infoText, installText;

    [SerializeField] private Button settingsButton;
    [SerializeField] private Sprite defaultSettingsSprite;
    [SerializeField] private Sprite activeSettingsSprite;
    [SerializeField] private GameObject settingsPanel;

    [SerializeField] private string target_link;
    [SerializeField] private string target_app_key;
    [SerializeField] private string exec_path;
    [SerializeField] private string verboseName;
    
    /// <summary>
    /// Each program gets its own folder named by target_app_key, and the zip is written inside that
    /// same folder.
    /// </summary>
    private string target_path => Path.Combine(Application.persistentDataPath, target_app_key);
    private string temp_file => Path.Combine(target_path, "temp.zip");

    private bool is_downloading;
    /// <summary>
    /// Installed means the key holds 1; a missing key reads as 0, so a fresh install starts as not
    /// installed.
    /// </summary>
    private bool is_installed => PlayerPrefs.GetInt(target_app_key, 0) == 1;

    /// <summary>
    /// The token is copied out of the source; Cancel replaces both, so a later download starts with
    /// a token that is not cancelled.
    /// </summary>
    private CancellationTokenSource source;
    private CancellationToken token;

    private void ResetToken()
    {
        source = new();
        token = source.Token;
    }

    private void Awake()
    {
        // updateNow calls the listener at once with the current value, so the object's visibility
        // matches the dlcToggle setting from the start; that setting must already be registered.
        Settings.AddListener("dlcToggle", (_, v) => gameObject.SetActive((bool) v), true);
        ResetToken();

        if(is_installed)
        {
            downloadButton.gameObject.SetActive(false);
            settingsButton.gameObject.SetActive(true);
        }
    }

    private async void Download()
    {
        // Prevents a second start while a download or unzip is still running.
        if(is_downloading)
            return;

        //Recreate direcotry
        if(Directory.Exists(target_path))
            Directory.Delete(target_path, true);
        Directory.CreateDirectory(target_path);

        // Switch UI states
        downloadButton.gameObject.SetActive(true);
        downloadImage.gameObject.SetActive(false);
        cancelImage.gameObject.SetActive(true);
        defaultImage.gameObject.SetActive(false);
        installImage.gameObject.SetActive(false);
        settingsButton.gameObject.SetActive(false);
        filler.gameObject.SetActive(true);
        filler.fillAmount = 0;

        // Download zip
        using HttpClient client = new();
        if(File.Exists(temp_file))
            File.Delete(temp_file);
        IProgress<float> progress = new Progress<float>(OnDownloadProgress);
        is_downloading = true;
        try {
            using(Stream file = new FileStream(temp_file, FileMode.Create, FileAccess.Write, FileShare.None))
                await client.DownloadAsync(target_link, file, progress, token);
        } catch(Exception e) when(e is OperationCanceledException || e is HttpRequestException || e is IOException) {
            is_downloading = false;
            return;
        }

        // Swith UI
        defaultImage.gameObject.SetActive(false);
        cancelImage.gameObject.SetActive(false);
        installImage.gameObject.SetActive(true);
        filler.gameObject.SetActive(false);
        infoText.gameObject.SetActive(false);
        installText.gameObject.SetActive(true);

        // Unzipping
        try {
            await Unzip(temp_file, target_path);
        } catch(OperationCanceledException) {
            is_downloading = false;
            return;
        }
        File.Delete(temp_file);

        downloadButton.gameObject.SetActive(false);
        settingsButton.gameObject.SetActive(true);
        // Written only here, after unpacking succeeded, so an interrupted install does not read as
        // installed.
        PlayerPrefs.SetInt(target_app_key, 1);
        is_downloading = false;
    }

    /// <summary>
    /// Passes both paths to UnzipJob as UTF-8 bytes in persistent native arrays. It then polls
    /// every 100 ms without blocking the main thread until the job completes.
    /// </summary>
    private async Task Unzip(string source, string target)
    {
        UnzipJob job = new()
        {
            source = new(System.Text.Encoding.UTF8.GetBytes(source), Allocator.Persistent),
            target = new(System.Text.Encoding.UTF8.GetBytes(target), Allocator.Persistent)
        };

        JobHandle handle = job.Schedule();

        try {
            while (!handle.IsCompleted)
                await Task.Delay(100, token);
        } finally {
            // A cancel leaves the job running, so it is waited for before its arrays are freed.
            handle.Complete();
            job.source.Dispose();
            job.target.Dispose();
        }
    }

    private void OnDownloadProgress(float value)
    {
        filler.fillAmount = value;
    }

    private void Cancel()
    {
        // The running download holds the old token, so cancelling the old source stops that
        // download before the source is replaced.
        source.Cancel();

        downloadButton.gameObject.SetActive(true);
        downloadImage.gameObject.SetActive(true);
        cancelImage.gameObject.SetActive(false);
        defaultImage.gameObject.SetActive(true);
        installImage.gameObject.SetActive(false);
        settingsButton.gameObject.SetActive(false);
        filler.gameObject.SetActive(false);

        ResetToken();
    }

    public void DownloadOrCancel()
    {
        if(is_downloading)
        {
            Cancel();
            return;
        }
            
        Download();
    }

    /// <summary>
    /// Clears the installed flag and returns the button to its idle download state.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.SetInt(target_app_key, 0);
        Cancel();
    }

    public void ShowHide(bool value)
    {
        gameObject.SetActive(value);
    }

    public void ToggleSettings()
    {
        settingsPanel.SetActive(!settingsPanel.activeSelf);
        // Reads activeSelf after toggling, so the sprite reflects the panel's new state.
        settingsButton.GetComponent<Image>().sprite = (settingsPanel.activeSelf) ? activeSettingsSprite : defaultSettingsSprite; 
    }

    public void InvokeDeletion()
    {
        // The confirming callback deletes the program's folder, clears the flag, and closes both
        // the dialog and the settings panel; null is passed for the other choice.
        dialog.Show(
            "Вы действительно хотите удалить\n" + verboseName + "?",
            "Удалить",
            "Отмена",
            () => {
                if(Directory.Exists(target_path))
                    Directory.Delete(target_path, true);
                Reset();
                dialog.gameObject.SetActive(false);
                settingsPanel.gameObject.SetActive(false);
        }, null);
    }

    public void Run()
    {
        if(!is_installed)
            return;

        // Starts the program's executable from its folder, then quits this application.
        Process.Start(Path.Combine(target_path, exec_path));
        Application.Quit();
    }
}
