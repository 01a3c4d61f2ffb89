using UnityEngine;
using UnityEngine.SceneManagement;

public class WaveStartButton : MonoBehaviour {
    private PauseManager pauseManager;

    public GameObject buttonObject;
    // Start is called before the first frame update
    void Start()
    {
        pauseManager = gameObject.GetComponent<PauseManager>();
    }

    // ボタンが押された時に呼ばれる
    public void Click()
    {
        // TogglePause flips the state; hiding the button stops a second click from pausing again.
        pauseManager.TogglePause();
        buttonObject.SetActive(false);
    }
}
