/*
 * Wires two buttons on start: one quits the application, and the other opens a download link in
 * the browser and then quits.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionPanel : MonoBehaviour
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button downloadButton;
    private void Start()
    {
        closeButton.onClick.AddListener(Application.Quit);
        downloadButton.onClick.AddListener(() =>
        {
            Application.OpenURL("https://downloads.example/MuseumInstaller.msi");
            Application.Quit();
        });
    }
}
