/// <summary>
/// Empty subclass whose behaviour is entirely inherited from Item_Disposable.
/// </summary>
public class Obj_Disposable : Item_Disposable
{
}
