/*
 * Marker subclass of Popup_Base with no behaviour of its own.
 */
namespace Popup
{
    public class Popup_Announcement : Popup_Base
    {
    }
}
