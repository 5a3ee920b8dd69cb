// Stand-in for the Unity engine: the UI's text and image.
namespace UnityEngine.UI
{
    /// <summary>
    /// A line of text on screen.
    /// </summary>
    public class Text : Component
    {
        public string text { get; set; }
    }

    /// <summary>
    /// A sprite on screen.
    /// </summary>
    public class Image : Component
    {
        public Sprite sprite { get; set; }
    }
}
