/*
 * A room point tagged with a Slasher quest type that can show the matching editor icon and rename
 * itself from its type and a number.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpecialEvents {
    public class Slasher_Point : Room_Point {


        [Header("\tSLASHER POINT")]
        [Space(20)]
        public List<GameObject> DevIcons = new List<GameObject>(3);
        public Slasher_Manager.QuestType myType;

        [ContextMenu("Set Node Icon")]
        void Dev_SetIconFromContextMenu() {
            // Only the icon whose index equals the type's integer value stays active, so type 1
            // shows DevIcons[1].
            for (int i = 0; i < DevIcons.Count; i++) {
                DevIcons[i].SetActive(i == (int)myType);
            }
        }
        public void NameMe(int inNum) {
            this.name = "SlasherPoint [" + myType.ToString().ToUpper() + "] " + inNum;
            Dev_SetIconFromContextMenu();
        }
    }
}
