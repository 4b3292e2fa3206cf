// Stand-in for Unity's engine (UnityEngine.RectTransform): a UI Transform; the anchored position is the
// local position (anchors at the parent's centre).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
}
