/*
 * Defines two placement values, OnTop and Beside, for a gallery button.
 */
namespace TelviTia.Controls
{
    public enum GalleryButtonPosition
    {
        OnTop,
        Beside
    }
}
