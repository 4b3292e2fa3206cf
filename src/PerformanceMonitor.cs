/*
 * Draws a frames-per-second counter and the current quality level on screen, averaging over
 * windows of 1/UpdateRate seconds.
 */
using UnityEngine;

public class PerformanceMonitor : MonoBehaviourSingleton<PerformanceMonitor>
{
    public SettingsManager SettingsManager;
 
    private int   _frameCount = 0;
    private float _dt = 0.0f;
    private float _fps = 0.0f;
    public Vector2 Position = new Vector2(20, 20);
    public Color Color = Color.white;
    public float UpdateRate = 2.0f;  // 2 updates per sec.
 
     void OnGUI()
     {
        _frameCount++;
        _dt += Time.deltaTime;
        if( _dt > 1.0f/UpdateRate )
        {
            _fps = _frameCount / _dt ;
            _frameCount = 0;
            // Subtracting the window keeps the overshoot: with UpdateRate 2 and 30 counts over
            // 0.52 s, the label shows 58 and 0.02 s carries over.
            _dt -= 1.0f/UpdateRate;
        }

        GUI.contentColor = Color;
        GUI.Label(new Rect(Position.x, Position.y, 100, 100), _fps.ToString("0") + " FPS - Q" + SettingsManager.CurrentQualityLevel);

     }
}
