/*
 * Marker subclass that adds no behaviour beyond Popup_Chatter.
 */
namespace Popup
{
    public class Popup_Alert : Popup_Chatter
    {
    }
}
