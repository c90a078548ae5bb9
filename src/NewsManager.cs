/*
 * Downloads a news JSON once and, on success, shows its message in a news window. The scene object
 * stores itself as the static instance in Awake, and the static Init starts the download coroutine
 * on it, so Init must come after Awake or it throws on a null instance. Outcomes are announced
 * through the static OnLoadComplete and OnLoadError events.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class NewsManager : MonoBehaviour
{
    public delegate void EventHandler();
    public static event EventHandler OnLoadComplete;
    public static event EventHandler OnLoadError;

    private static NewsManager instance;
    private const string NEWS_URL = "https://games.example/drawtile/news.json";

    private static bool loadStarted;
    public static bool isLoaded
    {
        get;
        private set;
    }

    public static void Init()
    {
        instance._Init();
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void _Init()
    {
        // A download in progress or an earlier success makes repeat calls do nothing; after a
        // failure both flags are false, so a later Init retries.
        if (loadStarted || isLoaded)
            return;

        loadStarted = true;
        StartCoroutine(LoadWeb());
    }

    private IEnumerator LoadWeb()
    {
        WWW www = new WWW(NEWS_URL);
        yield return www;

        loadStarted = false;

        if (string.IsNullOrEmpty(www.error))
        {
            // Set before parsing, so OnLoadComplete handlers already see isLoaded as true; an
            // exception in ParseJSON stops the coroutine before the event fires.
            isLoaded = true;
            ParseJSON(www.text);

            if (OnLoadComplete != null)
                OnLoadComplete();
        }
        else
        {
            if (OnLoadError != null)
                OnLoadError();
        }
    }

    private void ParseJSON(string text)
    {
        JSONNode jsonNode = JSON.Parse(text);

        LocalizedString message = new LocalizedString(jsonNode["message"]);

        NewsWindow newsWindow = (NewsWindow)WindowsManager.ShowWindow(WindowType.NewsWindow, false);
        newsWindow.message.text = message;
        newsWindow.OnButtonClick += OnNewsWindowButtonClick;
    }

    private void OnNewsWindowButtonClick(Window window, WindowButtonType buttonType = WindowButtonType.Ok)
    {
        // Unsubscribes before closing so this handler is not called again for the same window.
        window.OnButtonClick -= OnNewsWindowButtonClick;
        window.Close();
    }
}
