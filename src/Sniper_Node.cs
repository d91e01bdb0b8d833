/*
 * Chooses where a combatant should go to snipe. It first tries the room's sniper nodes. If none is
 * chosen, it falls back to the room nodes that see the most other nodes. ReturnNodeFromList
 * removes and sorts entries in the list it is given, which is why both candidate lists are built
 * as copies.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class Sniper_Node : Path_Node
{
    public static Path_Node ReturnAppropriateSniperPosition(Combatant_Base inChar)
    {
        // Refreshes myClosestNode first, because combat selection excludes that node.
        inChar.AssignClosestNode(true);
        List<Path_Node> validNodes = new List<Path_Node>(inChar.myRoom.mySniperNodes);
        Path_Node inNode = ReturnNodeFromList(inChar, validNodes);
        if (inNode)
        {
            return inNode;
        }
        // Fallback. Inchar needs a path.
        validNodes = new List<Path_Node>(inChar.myRoom.myNodes);
        validNodes.Sort((Path_Node a, Path_Node b) => b.mySeenNodes.Count.CompareTo(a.mySeenNodes.Count));
        if (validNodes.Count > 3)
        {
            // Keeps the top three by seen-node count plus ties. For counts 9,7,5,5,2 the threshold
            // is 5, leaving 9,7,5,5. With three or fewer nodes, all are kept.
            validNodes.RemoveAll(o => o.mySeenNodes.Count < validNodes[2].mySeenNodes.Count);
        }
        return ReturnNodeFromList(inChar, validNodes);
    }

    public static Path_Node ReturnNodeFromList(Combatant_Base inChar, List<Path_Node> selectedNodes)
    {
        if (selectedNodes.Count == 0)
        {
            return null;
        }
        if (inChar.myController.myAlertStatus == AI_Wakeup.AlertStatus.Combat)
        {
            // In combat the character's current closest node is excluded, so a node is picked at
            // random from the rest. If no other node remains, the result is null.
            selectedNodes.RemoveAll(o => inChar.myClosestNode == o);
            if (selectedNodes.Count != 0)
            {
                return PriteVan.RandomElement(selectedNodes);
            }
            return null;
        }
        // Pick the closest one to the character.
        selectedNodes.Sort((Path_Node a, Path_Node b) => Vector3.Distance(a.myTransform.position, inChar.myTransform.position).CompareTo(Vector3.Distance(b.myTransform.position, inChar.myTransform.position)));
        // Outside combat the nearest node by straight-line distance wins.
        return selectedNodes[0];
    }
}
