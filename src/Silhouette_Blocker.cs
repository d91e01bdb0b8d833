using UnityEngine;

public class Silhouette_Blocker : MonoBehaviour {

    /// <summary>
    /// Render-queue values ordered from 2060 for the wall mask down to 2000 for standard; the
    /// disable value is derived as 2000 - 20 = 1980.
    /// </summary>
    public static int queueOrder_WallMask = 2060, queueOrder_Blocker = 2040, queueOrder_Silhouette = 2020, 
        queueOrder_Standard = 2000, queueOrder_SilhouetteDisable = queueOrder_Standard - 20;

    public static Silhouette_Blocker AddSilhouetteBlocker(Combatant_Base inTarget)
    {
        return null;
    }

    public static Silhouette_Blocker AddSilhouetteBlocker(MonoBehaviour inTarget, bool inSilhProducer)
    {
        return null;
    }

    public static void EndSilhouetteBlocker(MonoBehaviour inTarget)
    {
    }
}
