/*
 * After a delay, eases the camera on x toward a point 1000 units left of one graph's price icon,
 * keeping y and z. Without an icon the camera stays still.
 */
using UnityEngine;

public class CameraMoveRight : MonoBehaviour
{
    public float delay = 5f;
    public float speed = 2f;
    public int stockIndex;
    private bool isMoving;
    private Transform stockIcon;

    private void Start()
    {
        Invoke("StartMoving", delay);
    }

    private void StartMoving()
    {
        // The icon is looked up after the delay, once the graphs' Start has created their icons.
        SetStockIcon(stockIndex);
        isMoving = true;
    }

    private void Update()
    {
        if (isMoving && stockIcon != null)
        {
            Vector3 targetPosition = new Vector3(stockIcon.position.x - 1000f, transform.position.y, transform.position.z);
            // Lerp by speed * deltaTime closes a fraction of the gap each frame; speed 2 at 60 fps
            // covers about 3.3% of it.
            transform.position = Vector3.Lerp(transform.position, targetPosition, speed * Time.deltaTime);
        }
    }

    private void SetStockIcon(int index)
    {
        ContinuousStockDataGraph[] stockGraphs = FindObjectsOfType<ContinuousStockDataGraph>();

        // An out-of-range index leaves stockIcon null, so Update never moves the camera.
        if (index >= 0 && index < stockGraphs.Length)
        {
            stockIcon = stockGraphs[index].GetIconTransform();
        }
        else
        {
            Debug.LogWarning("指定されたインデックスが範囲外です");
        }
    }
}
