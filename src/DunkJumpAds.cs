using UnityEngine;

[RequireComponent(typeof(AdManager))]
public class DunkJumpAds : MonoBehaviour
{
    public static DunkJumpAds Instance;
    AdManager adManager; //автоматически подтянется из-за того, что удет в префабе вместе с этим классом. 
    public int interstitialRestartCount = 10;  //через сколько рестартов показывать интерстишл
    private int restartCount; // сколько показали рестартов

    void Awake()
    {
        if (Instance != null)
        {
            // Later copies destroy themselves so only the first instance persists.
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        adManager = GetComponent<AdManager>();
        adManager.RequestBanner();
        adManager.RequestInterstitial();
    }

    public void ShowInterstitial()
    {
        // Each call is one restart; with 10, the tenth call shows.
        restartCount++;
        if (restartCount < interstitialRestartCount)
            return;
        Debug.Log("Should show interstitial.");

        // On failure the count is kept, so every later call retries the show.
        if (!adManager.ShowInterstitial())
        {
            return;
        }

        // если интерстишл показан, сбрасываем счётчик и заказываем новый интерстишл
        restartCount = 0;
        adManager.RequestInterstitial();
    }
}
