/*
 * Declares Mission_System, a class with no members.
 */
using SubClass;
using UnityEngine;

public class Mission_System
    {
 
        

        
        
    }
