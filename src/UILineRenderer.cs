using UnityEngine;

/// <summary>
/// A payline widget: a line through `points` (local space) of `lineWidth` in the widget's colour,
/// shaded by the gradient colours when applyGradient is set. Nothing is drawn here.
/// </summary>
public class UILineRenderer : UIWidget
{
    public float lineWidth = 1f;
    public bool applyGradient;
    public Color gradientTop = Color.white;
    public Color gradientBottom = Color.white;
    public Vector3[] points = new Vector3[0];
}
