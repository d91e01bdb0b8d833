/*
 * Scans the process command line once and records each argument that names a Params value once its
 * dashes are removed. Awake starts the scan, and the static flag makes every later call return
 * early. HaveParameter then reads the shared set.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaunchParameters_Manager : MonoBehaviour
{
    public enum Params
    {
        nosplash,
        nomods,
        devtools,
        nosteamicons
    }

    static HashSet<Params> AllParams = new HashSet<Params>();

    static bool haveScanned;

    private void Awake()
    {
        RegisterLaunchParameters();
    }

    public static void RegisterLaunchParameters()
    {
        if (haveScanned) { return; }
        haveScanned = true;

        AllParams.Clear();

        string text = "";

        // The first element is the program path, so it normally logs as FAILED.
        string[] parsedParams = System.Environment.GetCommandLineArgs();
        foreach (string param in parsedParams)
        {
            text += "\n  > ";
            // The ToString check rejects numeric strings that TryParse would accept: "-2" parses
            // to devtools but fails here. Matching is case-sensitive, and every dash is removed,
            // so "--nomods" and "no-mods" both count as nomods.
            if (System.Enum.TryParse(param.Replace("-", ""), out Params thisParam) && thisParam.ToString() == param.Replace("-", ""))
            {
                AllParams.Add(thisParam);
                text += "[SUCCESS]";
            }
            else
            {
                text += " [FAILED] ";
            }
            text += " " + param;
        }
        Debug.Log("Launch Parameters (" + AllParams.Count + " found) " + text);
    }
    public static bool HaveParameter(Params inParam)
    {
        return AllParams.Contains(inParam);
    }

}
