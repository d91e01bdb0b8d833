/*
 * Card that wraps one Mission_Instance, created with the name "New Mission".
 */
using UnityEngine;


public class StatCard_Mission : StatCard_Base
{
    public Mission_Instance Mission = new Mission_Instance("New Mission");
}
