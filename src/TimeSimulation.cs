/*
 * Derives the in-game year and day from an accumulated elapsedTime, shows them in timeText, and on
 * the last day of a year pauses, shows WaveEndImageObj and calls CalculateStar. Click_Restart
 * saves the year, money and every StockTrading portfolio, then reloads the scene. On the next
 * Start the saved year plus one is loaded, so each restart moves on one year.
 * MaxSharesForCurrentYear gives the per-year share cap used by StockTrading's automatic buying.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TimeSimulation : MonoBehaviour
{
    public Text timeText;
    public int year = 1;    
    public int day = 1;     
    public float yearDuration = 60f; 
    public int daysInYear = 365; 
    private float elapsedTime = 0f;
    private PauseManager pauseManager;
    public GameObject WaveEndImageObj;
    private const string SAVED_YEAR_KEY = "SavedYear";
    public bool yearReset;

    private WaveEnd waveEnd;
    public PlayerMoneyDisplay PlayerMoneyDisplay;
    public StockTrading[] stockTradings;

    private Dictionary<int, int> maxSharesPerYear = new Dictionary<int, int>();

    
    public float DayDuration => yearDuration / daysInYear; 

    public int MaxSharesForCurrentYear
    {
        // Years with no entry fall back to a cap of 1000 shares.
        get { return maxSharesPerYear.ContainsKey(year) ? maxSharesPerYear[year] : 1000; }
    }

    void Start()
    {
        // PauseManager, WaveEnd and PlayerMoneyDisplay must sit on this same GameObject, and the
        // last replaces any Inspector value.
        pauseManager = gameObject.GetComponent<PauseManager>();
        waveEnd = gameObject.GetComponent<WaveEnd>();
        PlayerMoneyDisplay = gameObject.GetComponent<PlayerMoneyDisplay>();

        // Clearing before loading makes the run start at year 1.
        if(yearReset)
        {
            ClearSavedYear();
        }
        LoadYearFromPlayerPrefs();
    }

        void Update()
    {
        // Divided by 100, so one unit of elapsedTime takes 100 real seconds, and with yearDuration
        // 60 a year takes 6000 real seconds.
        elapsedTime += Time.deltaTime / 100;  // ゲーム内の時間経過を今までより100分の1に

        // Year and day are recomputed every frame: elapsedTime 30 gives 30/60×365 = 182.5 days, so
        // year 1, day 183.
        float totalDaysElapsed = elapsedTime / yearDuration * daysInYear;
        year = (int)(totalDaysElapsed / daysInYear) + 1;
        day = (int)(totalDaysElapsed % daysInYear) + 1;
        
        timeText.text = $"{year}年目, {day}日目";

        // Runs every frame while day is daysInYear or more, so pause toggling and CalculateStar
        // repeat unless time stops advancing.
        if(day >= daysInYear)
        {
            pauseManager.TogglePause();
            WaveEndImageObj.SetActive(true);
            pauseManager.waveEndRock = true;
            waveEnd.CalculateStar();
        }
    }

    public void Click_Restart()
    {
        // 現在の年を保存
        SaveYearToPlayerPrefs();
        // Portfolios are saved before the reload, because the reload rebuilds every scene object
        // and its lists.
        PlayerMoneyDisplay.SaveMoney();

        foreach(var stockTrading in stockTradings)
        {
            stockTrading.SavePortfolio();
        }
        
        // シーンをリロード
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void SaveYearToPlayerPrefs()
    {
        PlayerPrefs.SetInt(SAVED_YEAR_KEY, year);
        PlayerPrefs.Save(); // 念のため明示的に保存
        Debug.Log($"Year {year} saved to PlayerPrefs");
    }

    private void LoadYearFromPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(SAVED_YEAR_KEY))
        {
            // Update recomputes year from elapsedTime each frame, so elapsedTime is set to (year -
            // 1) years of time: a saved 1 gives year 2 and elapsedTime 60 with the defaults.
            year = PlayerPrefs.GetInt(SAVED_YEAR_KEY) + 1;
            elapsedTime = (year - 1) * daysInYear * (yearDuration / daysInYear);
            Debug.Log($"Year {year} loaded from PlayerPrefs");
        }
        else
        {
            Debug.Log("No saved year found in PlayerPrefs, using default year 1");
        }
    }

    // オプション: 保存された年をクリアするメソッド（デバッグ用）
    public void ClearSavedYear()
    {
        PlayerPrefs.DeleteKey(SAVED_YEAR_KEY);
        PlayerPrefs.Save();
        Debug.Log("Saved year cleared from PlayerPrefs");
    }

    // デバッグ用: 現在の保存状態を確認
    public void DebugSaveStatus()
    {
        if (PlayerPrefs.HasKey(SAVED_YEAR_KEY))
        {
            Debug.Log($"Saved year: {PlayerPrefs.GetInt(SAVED_YEAR_KEY)}");
        }
        else
        {
            Debug.Log("No year saved");
        }
    }

    public void Click_Upgrade()
    {
        SceneManager.LoadScene("Upgrade");
    }
}
