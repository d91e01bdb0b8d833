/*
 * Loads every .bank file under a directory tree into the FMOD Studio system, and logs each bank
 * and its event paths to the Unity console and the mod log. Banks that read correctly are first
 * collected in a local list. They are added to RuntimeManager.CUSTOM_ModdedBanks only after the
 * whole scan. ReturnMatchingEvents later walks that shared list to find event paths containing a
 * key. ClearBanks passes clearing to the runtime manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using Debug = UnityEngine.Debug;

public static class FMOD_BankReader
{
    public static void ClearBanks()
    {
        RuntimeManager.CUSTOM_ClearBanks();
    }


    public static void LoadBanks(DirectoryInfo inDir)
    {
        List<Bank> moddedBanks = new List<Bank>();
        string modBankStrings = "";

        // AllDirectories includes banks in every subfolder, not just the top level.
        FileInfo[] moddedFiles = inDir.GetFiles("*.bank", SearchOption.AllDirectories);
        foreach (FileInfo inBank in moddedFiles)
        {
            try
            {
                // The load result is not checked here. The getEventList call below acts as the
                // validity test, and any result other than OK throws, so that bank is logged as
                // unreadable and never added.
                RuntimeManager.StudioSystem.loadBankFile(inBank.FullName, LOAD_BANK_FLAGS.NORMAL, out Bank thisBank);
                RESULT res = thisBank.getEventList(out EventDescription[] descriptions);

                if (res != RESULT.OK)
                    throw new Exception("FMOD bank Invalid, Result: " + res + "\n\n");


                moddedBanks.Add(thisBank);
                modBankStrings += "FOUND BANK: " + inBank.Name + "\n";
                Mod_Manager.AddToLog("  > FOUND BANK: " + inBank.Name, Mod_Manager.LogType.Standard);

                foreach (EventDescription description in descriptions)
                {
                    description.getPath(out string outStr);
                    modBankStrings += "  + " + outStr + "\n";
                    Mod_Manager.AddToLog("     + " + outStr, Mod_Manager.LogType.Standard);
                }

            }
            catch (Exception t)
            {
                Debug.LogError("<color=red>ERROR:</color>: Can't read FMOD bank: " + inBank.Name + "\n" + t.Message);
                Mod_Manager.AddToLog("  X ERROR: Couldn't read FMOD bank: " + inBank.Name, Mod_Manager.LogType.Standard);

            }
        }


        // With nothing loaded, including an empty directory, the method returns before changing
        // the shared bank list or printing the summary.
        if (moddedBanks.Count == 0)
            return;

        RuntimeManager.CUSTOM_ModdedBanks.AddRange(moddedBanks);

        Debug.Log("<color=grey>LOADED <color=white>[" + moddedBanks.Count + "]</color> CUSTOM FMOD BANKS (see all events?)</color> \n" + modBankStrings);
    }

    public static List<string> ReturnMatchingEvents(string inKey)
    {
        List<string> outList = new List<string>();

        foreach (Bank inBank in RuntimeManager.CUSTOM_ModdedBanks)
        {
            inBank.getEventList(out EventDescription[] descriptions);

            foreach (EventDescription description in descriptions)
            {
                description.getPath(out string outStr);

                // Matching is a case-sensitive substring test on the full event path, and null
                // paths are skipped. For example, the key "Boss" matches "event:/Music/Boss_Theme"
                // but not "event:/music/boss".
                if (outStr == null || !outStr.Contains(inKey))
                    continue;

                outList.Add(outStr);
            }
        }

        return outList;
    }
}
