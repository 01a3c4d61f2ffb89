/*
 * Pauses and resumes the simulation by enabling or disabling every ContinuousStockDataGraph and
 * TimeSimulation and one CameraMoveRight found at each toggle. Space toggles unless waveEndRock is
 * set.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour
{
    public bool isPaused = false;
    public bool waveEndRock;


    private void Awake()
    {
        // Toggling from false in Awake means the scene starts paused.
        TogglePause();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) && !waveEndRock)
        {
            TogglePause();
        }
    }

    public void TogglePause()
    {
        isPaused = !isPaused;

        ContinuousStockDataGraph[] graphs = FindObjectsOfType<ContinuousStockDataGraph>();
        foreach (var graph in graphs)
        {
            graph.enabled = !isPaused;
        }

        TimeSimulation[] timeSimulations = FindObjectsOfType<TimeSimulation>();
        foreach (var ts in timeSimulations)
        {
            ts.enabled = !isPaused;
        }

        var cameraMover = FindObjectOfType<CameraMoveRight>();
        if (cameraMover != null)
        {
            cameraMover.enabled = !isPaused;
        }

        Debug.Log(isPaused ? "Paused" : "Resumed");
    }
}
