/*
 * Puts a quest marker indicator on this object when it starts. It first makes sure a World_Object
 * is present, then creates the indicator through Interface_QuestMarker, passing DisplayInAnyRoom.
 */
using UnityEngine;

public class Mission_QuestMarker : World_Object
    {
        public bool Repeating = false;
        public bool DisplayInAnyRoom = true;

        private void Start()
        {
            World_Object myRoomParent = GetComponent<World_Object>();
            if (!myRoomParent)
            {
                myRoomParent = gameObject.AddComponent<World_Object>();
                World_Object.ForceInitAndRoom(myRoomParent);
            }
            Interface_QuestMarker.CreateIndicator(myRoomParent, DisplayInAnyRoom);

            // Destroy(this) removes only this component. The GameObject and its World_Object stay,
            // along with the indicator created for it.
            if (!Repeating)
                Destroy(this);
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {


        }
    }
