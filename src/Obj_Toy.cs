/// <summary>
/// Empty subclass whose behaviour is entirely inherited from Toy_Main.
/// </summary>
public class Obj_Toy : Toy_Main
{
}
