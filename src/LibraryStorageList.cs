/*
 * Publishes the inspector-assigned collection through the static Library field when Awake runs.
 */
using UnityEngine;

public class LibraryStorageList : MonoBehaviour
{
    public static LibraryStorageList currentList;

    public LibraryStorageCollection linkedLibrary;

    public static LibraryStorageCollection Library;

    void Awake()
    {
        Library = linkedLibrary;
    }
}
