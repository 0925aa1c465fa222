/*
 * Places the two ends of the attached line renderer at injected points, leaving the line unchanged
 * when either point is exactly zero.
 */
using UnityEngine;
using Zenject;

public class LineRoute : MonoBehaviour
{
    private LineRenderer lineRenderer;
    
    [Inject]
    public void Construct(Vector3 startPoint, Vector3 endPoint)
    {
        lineRenderer = GetComponent<LineRenderer>();
        if (startPoint == Vector3.zero || endPoint == Vector3.zero)
            return;
        
        lineRenderer.SetPosition(0, startPoint);
        lineRenderer.SetPosition(1, endPoint);
    }
}
