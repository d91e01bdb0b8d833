/*
 * Debug-build probe of Steam Remote Storage that stays alive across scene loads; in other builds
 * the component removes itself on Start. Update runs ReadSave only while LeftShift is held, so
 * that path takes ReadSave's listing branch. Shift plus Delete removes cloud files one at a time.
 */
using UnityEngine;
using UnityEngine.UI;

using Steamworks;

public class Steam_CloudSaves : MonoBehaviour
{
    /// <summary>
    /// The single cloud file name used by both the write and the single-file read.
    /// </summary>
    static string fileName = "test123.me";

    public Text DebugText;

    private void Start()
    {
        // This runs before the build check, so the GameObject persists even when the component is
        // then destroyed.
        DontDestroyOnLoad(gameObject);

        if (!Debug.isDebugBuild)
        {
            Destroy(this);
            return;
        }

        // Exceptions from these Steam calls are swallowed, so the startup log simply goes missing
        // if they fail.
        try
        {
            DebugDisplay("Steam Cloud Start: User " + SteamFriends.GetPersonaName() + " with ID " + SteamUser.GetSteamID());
        }
        catch { }
    }

    private void Update()
    {
        if (!SteamManager.Initialized)
            return;

        if (Input.GetKeyDown(KeyCode.Space) && Input.GetKey(KeyCode.LeftShift))
            ReadSave();

        if (Input.GetKeyDown(KeyCode.Delete) && Input.GetKey(KeyCode.LeftShift))
            DeleteAllSaves();
    }

    private void DebugDisplay(string inString)
    {
        Debug.Log(inString);
    }

    private void WriteSave()
    {
        DebugDisplay(SteamFriends.GetPersonaName() + ": " + SteamUser.GetSteamID());

        // Holding LeftShift writes a 5-byte payload; otherwise a 3-byte one.
        byte[] testData = Input.GetKey(KeyCode.LeftShift) ? new byte[] { 9, 8, 7, 6, 5 } : new byte[] { 1, 2, 3 };

        bool writeSuccess = SteamRemoteStorage.FileWrite(fileName, testData, testData.Length);

        DebugDisplay("Writing File: " + fileName + " [" + testData.Length + "] " + (writeSuccess ? "SUCCESS!" : "FAILED!"));
    }

    private void ReadSave()
    {
        int fileCount;
        int fileSize;
        byte[] cloudBuffer;

        if (Input.GetKey(KeyCode.LeftShift))
        {
            
            int fileAmount = SteamRemoteStorage.GetFileCount();
            string allFiles = "TOTAL [" + fileAmount + "]  <color=grey>Click to view all...</color>";
            // Each index yields a file name and, through the out parameter, its size in bytes.
            for (int i = 0; i < fileAmount; i++)            
                allFiles += "\n   " + SteamRemoteStorage.GetFileNameAndSize(i, out fileCount) + "[<color=white>" + fileCount + "</color>]";

            DebugDisplay("Enabled ACCOUNT: " + SteamRemoteStorage.IsCloudEnabledForAccount() + " / Enabled APP: " + SteamRemoteStorage.IsCloudEnabledForApp());
            DebugDisplay(allFiles);

            ulong totalBytes, freeBytes;
            SteamRemoteStorage.GetQuota(out totalBytes, out freeBytes);
            // Usage is total minus free, so 1000 total with 400 free shows Using 600.
            DebugDisplay("On Cloud: " + freeBytes + " of " + totalBytes + " free (Using " + (totalBytes - freeBytes) + ")");

            return;
        }

        fileSize = SteamRemoteStorage.GetFileSize(fileName);

        DebugDisplay("File size is " + fileSize + ", exists on Steam? " + SteamRemoteStorage.FileExists(fileName));

        cloudBuffer = new byte[fileSize];
        // FileRead's return value replaces the requested size, and a 0 takes the branch below.
        fileSize = SteamRemoteStorage.FileRead(fileName, cloudBuffer, fileSize);

        if (fileSize == 0)
        {
            if (SteamRemoteStorage.FileExists(fileName))
                DebugDisplay("File doesn't exist locally, but exists on cloud! ");
            else
                DebugDisplay("No file!");

            return;
        }

        string fileContent = "";
        // Prints the bytes as a comma list, so { 1, 2, 3 } becomes " 1, 2, 3".
        for (int i = 0; i < cloudBuffer.Length; i++)        
            fileContent += " " + cloudBuffer[i] + (i < cloudBuffer.Length - 1 ? "," : "");

        DebugDisplay("File Size of " + fileName + " [" + fileSize + "] -->  " + fileContent);
    }

    private void DeleteAllSaves()
    {
        int fileAmount;
        string fileName;

        int deletes = 0;
        // Index 0 is deleted each pass because the list shrinks after each delete. The 99-pass cap
        // ends the loop if deletes stop reducing the count.
        while (SteamRemoteStorage.GetFileCount() > 0 && deletes < 99)
        {
            fileName = SteamRemoteStorage.GetFileNameAndSize(0, out fileAmount);

            SteamRemoteStorage.FileDelete(fileName);

            Debug.Log("<color=red>DELETE ALL: <color=white>[" + fileName + "] </color></color>(" + deletes + ")");

            deletes++;
        }
    }
}
