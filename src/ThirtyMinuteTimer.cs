/*
 * Counts down totalTime seconds, 1800 by default, from Start, shows the time left as mm:ss in
 * timerText, and at zero stops and activates objectToShow. isTimerRunning gates the countdown in
 * Update, and StartTimer, PauseTimer and ResetTimer only flip it or restore currentTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThirtyMinuteTimer : MonoBehaviour
{   
    [Header("Timer Settings")]
    [SerializeField] private float totalTime = 1800f;
    
    [Header("UI References")]
    [SerializeField] private Text timerText;
    
    [Header("Object to Show")]
    [SerializeField] private GameObject objectToShow;
    
    private float currentTime;
    private bool isTimerRunning = false;
    
    void Start()
    {
        currentTime = totalTime;
        UpdateTimerDisplay();
        
        if (objectToShow != null)
        {
            objectToShow.SetActive(false);
        }
        
        StartTimer();
    }
    
    void Update()
    {
        if (isTimerRunning)
        {
            // Uses scaled frame time, so the countdown halts while timeScale is 0.
            currentTime -= Time.deltaTime;
            
            // Clamped to 0 before the display refresh so a negative time never shows;
            // OnTimerComplete clears the running flag, so completion fires once.
            if (currentTime <= 0)
            {
                currentTime = 0;
                OnTimerComplete();
            }
            
            UpdateTimerDisplay();
        }
    }
    
    void UpdateTimerDisplay()
    {
        if (timerText != null)
        {
            // Example: 125.7 seconds gives 2 minutes and 5 seconds, shown as 02:05.
            int minutes = Mathf.FloorToInt(currentTime / 60f);
            int seconds = Mathf.FloorToInt(currentTime % 60f);
            timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }
    }
    
    void OnTimerComplete()
    {
        isTimerRunning = false;
        
        if (objectToShow != null)
        {
            objectToShow.SetActive(true);
            Debug.Log("30分経過！オブジェクトを表示しました。");
        }
        
        // 表示を確実に00:00にする
        if (timerText != null)
        {
            timerText.text = "00:00";
        }
    }

    // 手動でタイマーを開始するメソッド
    public void StartTimer()
    {
        isTimerRunning = true;
        Debug.Log("タイマーを開始しました");
    }
    
    // タイマーを一時停止するメソッド
    public void PauseTimer()
    {
        isTimerRunning = false;
        Debug.Log("タイマーを一時停止しました");
    }
    
    // タイマーをリセットするメソッド
    public void ResetTimer()
    {
        // Leaves the timer stopped at full time, so StartTimer must be called to run it again.
        currentTime = totalTime;
        isTimerRunning = false;
        UpdateTimerDisplay();
        
        if (objectToShow != null)
        {
            objectToShow.SetActive(false);
        }

        Debug.Log("タイマーをリセットしました");
    }

    // ゲームを終了するメソッド
    public void ExitGame()
    {
        Debug.Log("ゲームを終了します");
        Application.Quit();
    }
}
