/// <summary>
/// Three pregenerated missions with explicit, non-contiguous values 10, 20 and 21.
/// </summary>
public enum PregeneratedMissions
{
    Arena_Roofs_Extraction = 10,
    Arena_Projects_Photos = 20,
    Arena_Projects_Pizza = 21
}
