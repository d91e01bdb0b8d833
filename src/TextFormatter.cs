/*
 * Static string helpers for game text: word-wrapping that discounts rich-text tags, list joining
 * and splitting, and number, money and frame-count formatting. They also build random and
 * clock-based ID strings, swap bracketed serials for names, pick faction colors, produce arena
 * announcement text and extract brace-delimited blocks. Apart from the two static character tables
 * the class holds no state. Several methods read game state through Controller_Base,
 * Event_Manager, Wave_Manager and Arena_Manager, and the random ones draw on PriteVan.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextFormatter 
{
    /// <summary>
    /// Characters stripped by ConvertStringToInt before parsing, so "$1,250" parses as 1250.
    /// </summary>
    public static string[] allNonIntCharacters = { ",", "$", "€", "£" };

    /// <summary>
    /// Uppercase alphabet that ReturnRandomLetter picks from, lowercasing some of its picks.
    /// </summary>
    private static string[] CapitalLetters = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

    #region Formating Strings

    /// <summary>
    /// Cuts one line at a time off the front of inString and appends it to composedString until
    /// nothing is left. A cut line is ended with "\n", so lines hold roughly inMaxCharactersPerLine
    /// visible characters.
    /// </summary>
    public static string AddLineBreaksByMaxLineLength(int inMaxCharactersPerLine, string inString)
    {
        string composedString = "";
        while (inString.Length > 0)
        {
            int actualMax = inMaxCharactersPerLine;
            if (inString.Length <= actualMax)
            {
                composedString += inString;
                inString = "";
            }
            else
            {
                // An existing newline within the limit ends the line there; the newline is kept,
                // and the next pass starts after it.
                if (inString.Contains("\n") && (inString.IndexOf("\n") <= actualMax))
                { 
                    composedString += inString.Substring(0, inString.IndexOf("\n") + 1);
                    inString = inString.Substring(inString.IndexOf("\n") + 1);
                }
                else
                {
                    // Each rich-text tag whose "<" falls before the growing limit widens it by
                    // (closing index − opening index − 1). For example, with a limit of 10 and
                    // "<b>" at index 2, the limit becomes 11. At most 10 tags are counted per
                    // line.
                    int firstInsert = inString.IndexOf("<", 0, actualMax);
                    int lastInsert = firstInsert == -1 ? -1 : inString.IndexOf(">", firstInsert);
                    float myCount = 0f;
                    while ((firstInsert > -1) && (lastInsert > -1) && (firstInsert < actualMax) && (myCount < 10f))
                    { 
                        myCount += 1f;
                        int index = lastInsert - firstInsert;
                        actualMax += index - 1;
                        firstInsert = inString.IndexOf("<", firstInsert + 1);
                        lastInsert = firstInsert == -1 ? -1 : inString.IndexOf(">", firstInsert);
                    }
                    // If the widened limit passes the string's end, an error is logged and the
                    // plain limit is used instead.
                    if (actualMax > inString.Length)
                    {
                        Debug.Log("<color=red>----------------[ TextFormat ERROR! " + actualMax + " longer than " 
                            + inString.Length + "! ]------------------</color>\n" 
                            + "Line Was: <color = grey> " + inString + " </ color > --> < color = white > " 
                            + composedString + " </ color > ");
                        actualMax = inMaxCharactersPerLine;
                    }
                    // Breaks at the last space at or before the limit, or else at the first space
                    // after it. With no space at all, the remainder becomes the final line
                    // unbroken.
                    int newLineInsert = inString.LastIndexOf(" ", actualMax);
                    if (newLineInsert == -1)
                        newLineInsert = inString.IndexOf(" ", actualMax);
                    if (newLineInsert == -1)
                    {
                        composedString += inString;
                        inString = "";
                    }
                    else
                    {
                        composedString += inString.Substring(0, newLineInsert) + "\n";
                        inString = inString.Substring(newLineInsert);
                        // Leading spaces left after the break are dropped so the next line does
                        // not start with blanks.
                        while (inString.Length > 0 && inString.Substring(0, 1) == " ")
                        {
                            inString = inString.Substring(1);
                        }
                    }
                }
            }
        }
        return composedString;
    }


    /// <summary>
    /// " *** " is replaced before "***", so a marker with spaces around it loses those spaces as
    /// well.
    /// </summary>
    public static string ConvertLineBreaks(string inString)
    {
        return inString.Replace("\n", "\n").Replace(" *** ", "\n").Replace("***", "\n");
    }

    /// <summary>
    /// Commas are added only with three or more items; the conjunction goes before the last item.
    /// For example, {"a","b"} with "and" gives "a and b".
    /// </summary>
    public static string ConvertArrayToCommaList<T>(T[] inWords, string conjunction)
    {
        string finalString = "";
        for (int i = 0; i < inWords.Length; i++)
        {
            if (i == inWords.Length - 1)
            {
                finalString += " " + conjunction + " ";
            }
            finalString += inWords[i];
            if (i < inWords.Length - 1)
            {
                if (inWords.Length >= 3)
                {
                    finalString += ", ";
                }
            }
        }
        return finalString;
    }

    /// <summary>
    /// Splits on inSeparator, trimming spaces around each piece (or stripping all spaces first) and
    /// skipping empty pieces. For example, "a, ,b" gives ["a", "b"]: "a" is cut, " ,b" trims to
    /// ",b", and the leading separator is dropped, leaving "b".
    /// </summary>
    public static System.Collections.Generic.List<string> ConvertToArray(string inStringWithCommas, string inSeparator = ",", bool removeAllSpaces = false)
    {
        System.Collections.Generic.List<string> strArray = new System.Collections.Generic.List<string>();

        inStringWithCommas = removeAllSpaces ? inStringWithCommas.Replace(" ", "") : RemoveSpaceFromFrontAndBack(inStringWithCommas);

        while (inStringWithCommas.Contains(inSeparator))
        {
            int commaIndex = inStringWithCommas.IndexOf(inSeparator);
            if (commaIndex > 0)
            {
                strArray.Add(inStringWithCommas.Substring(0, commaIndex));
                inStringWithCommas = inStringWithCommas.Remove(0, commaIndex + 1);
            }
            else
            {
                inStringWithCommas = inStringWithCommas.Remove(0, inSeparator.Length);
            }
            inStringWithCommas = RemoveSpaceFromFrontAndBack(inStringWithCommas);
        }

        if (inStringWithCommas.Length > 0)
        {
            strArray.Add(inStringWithCommas);
        }

        return strArray;
    }

    public static System.Collections.Generic.List<string> ConvertCommasToArray(string inStringWithCommas, bool removeAllSpaces = false)
    {
        return ConvertToArray(inStringWithCommas, ",", removeAllSpaces);
    }

    /// <summary>
    /// Compares one character at a time, so it only matches when inCharacters is a single
    /// character, removing every repeat at each end.
    /// </summary>
    public static string RemoveCharactersFromFrontAndBack(string inString, string inCharacters)
    {
        while (inString.Length > 0 && inString.Substring(0, 1) == inCharacters)
            inString = inString.Remove(0, 1);

        while (inString.Length > 0 && inString.Substring(inString.Length - 1, 1) == inCharacters)
            inString = inString.Remove(inString.Length - 1, 1);

        return inString;
    }

    public static string RemoveSpaceFromFrontAndBack(string inString)
    {
        return RemoveCharactersFromFrontAndBack(inString, " ");
    }

    public static string ConvertToCommas(int inValue)
    {
        return ConvertToCommas(1f * inValue);
    }

    /// <summary>
    /// Inserts "," three places left of the previous insertion point and stops when fewer than four
    /// characters remain before it. For example, -12345 becomes "12345", then "12,345", then
    /// "-12,345" once the sign is put back.
    /// </summary>
    public static string ConvertToCommas(float inValue)
    {
        string actualValue = "";
        actualValue = Mathf.Abs(inValue).ToString();
        int myCharIndex = actualValue.Length;
        while (myCharIndex >= 4)
        {
            actualValue = actualValue.Insert(myCharIndex - 3, ",");
            myCharIndex = actualValue.IndexOf(",");
        }
        if (inValue < 0)
        {
            actualValue = "-" + actualValue;
        }

        return actualValue;
    }

    public static string ConvertToDollars(int inValue)
    {
        return ConvertToDollars(inValue, false);
    }

    /// <summary>
    /// With inZeroBroke set, 0 returns a random slang word instead of "$0". Negatives come out as
    /// "-$1,250", with the sign before the "$".
    /// </summary>
    public static string ConvertToDollars(int inValue, bool inZeroBroke)
    {
        if (inValue == 0 && inZeroBroke)
        {
            return PriteVan.RandomElement(new[] { "BROKE", "DEADBEAT", "BUSTED", "EMPTY POCKETS", "STRAPPED", "CLEANED OUT", "BANKRUPT", "WASHED UP", "DESTITUTE", "CHAPTER 11" });
        }

        string actualValue = ConvertToCommas(Mathf.Abs(inValue));
        actualValue = "$" + actualValue;
        actualValue = (inValue < 0 ? "-" : "") + actualValue;
        return actualValue;
    }

    /// <summary>
    /// Swaps the grouping comma for a period and "$" for "€", for example "$1,250" becomes
    /// "€1.250".
    /// </summary>
    public static string ConvertDollarsToGerman(string inString)
    {
        return ConvertDollarsToEuros(inString.Replace(",", "."));
    }

    public static string ConvertDollarsToEuros(string inString)
    {
        return inString.Replace("$", "€");
    }

    /// <summary>
    /// Puts an invisible left-to-right mark (U+200E) in front of each "£".
    /// </summary>
    public static string ConvertDollarsToPounds(string inString)
    {
        return inString.Replace("$", "\u200E£");
    }

    #endregion


    #region Conversions

    /// <summary>
    /// Any character left that is not a sign, digit or surrounding whitespace makes int.Parse
    /// throw.
    /// </summary>
    public static int ConvertStringToInt(string inString)
    {
        for (int i = 0; i < allNonIntCharacters.Length; i++)
        {
            inString = inString.Replace(allNonIntCharacters[i], "");
        }
        return int.Parse(inString, System.Globalization.NumberStyles.Integer);
    }

    public static string ConvertFramesToTime(int inFrames)
    {
        return ConvertFramesToTime(inFrames, 0);
    }

    public static string ConvertFramesToTime(int inFrames, int length)
    {
        return ConvertFramesToTime(inFrames, length, false);
    }

    /// <summary>
    /// Treats 60 frames as a second, and 60 also as seconds per minute and minutes per hour. length
    /// 1 gives total seconds, 2 gives m:ss, and 0 gives m:ss under an hour or h:mm:ss otherwise;
    /// any other value gives h:mm:ss. For example, 7500 frames is 125 s, which gives "2:05", or
    /// "2m05s" with show_H_M_S.
    /// </summary>
    public static string ConvertFramesToTime(int inFrames, int length, bool show_H_M_S)
    {
        int MinSecInc = 60;

        int minutes = 0;
        int hours = 0;
        int seconds = inFrames / MinSecInc;

        if (length == 1)
        {
            return seconds.ToString() + (show_H_M_S ? "s" : "");
        }

        minutes = seconds / MinSecInc;
        seconds -= minutes * MinSecInc;

        if (length == 2 || (length == 0 && minutes < MinSecInc))
        {
            return minutes.ToString() + (show_H_M_S ? "m" : ":") + seconds.ToString("00") + (show_H_M_S ? "s" : "");
        }

        hours = minutes / MinSecInc;
        minutes -= hours * MinSecInc;

        return hours.ToString() + (show_H_M_S ? "h" : ":") + minutes.ToString("00") + (show_H_M_S ? "m" : ":") + seconds.ToString("00") + (show_H_M_S ? "s" : "");
    }

    /// <summary>
    /// One single-character string per char of the input; an empty input gives an empty array.
    /// </summary>
    public static string[] ConvertStringToArray(string inString)
    {
        string[] returnStrings = new string[inString.Length];
        for (int i = 0; i < returnStrings.Length; i++)
        {
            returnStrings[i] = inString.Substring(i, 1);
        }
        return returnStrings;
    }

    #endregion


    #region Randomizations

    /// <summary>
    /// Pads by repeating the last element, or starts an empty list with one default(T), and trims
    /// from the end. For example, [a,b] to length 4 gives [a,b,b,b]. The given list is changed in
    /// place unless it starts empty, in which case a new list is returned, so use the return value.
    /// </summary>
    public static System.Collections.Generic.List<T> ReturnAdjustedListLength<T>(System.Collections.Generic.List<T> inList, int inLength)
    {
        while (inList.Count < inLength)
        {
            if (inList.Count > 0)
            {
                inList.Add(inList[inList.Count - 1]);
            }
            else
            {
                inList = new List<T>(new T[1]);
            }
        }
        while (inList.Count > inLength)
        {
            inList.RemoveAt(inList.Count - 1);
        }
        return inList;
    }


    /// <summary>
    /// Builds prefix + "_" followed by hour, minute, second, millisecond, day, month and year, each
    /// followed by one random letter, then ten more random letters. No check against earlier
    /// strings is made.
    /// </summary>
    public static string ReturnUniqueString(string inPrefix)
    {
        string returnString = "";
        returnString += System.DateTime.Now.Hour.ToString();
        returnString += ReturnRandomLetters(1);
        returnString += System.DateTime.Now.Minute.ToString();
        returnString += ReturnRandomLetters(1);
        returnString += System.DateTime.Now.Second.ToString();
        returnString += ReturnRandomLetters(1);
        returnString += System.DateTime.Now.Millisecond.ToString();
        returnString += ReturnRandomLetters(1);
        returnString += System.DateTime.Now.Day.ToString();
        returnString += ReturnRandomLetters(1);
        returnString += System.DateTime.Now.Month.ToString();
        returnString += ReturnRandomLetters(1);
        returnString += System.DateTime.Now.Year.ToString();
        returnString += ReturnRandomLetters(1);
        returnString += ReturnRandomLetters(10);
        return inPrefix + "_" + returnString;
    }

    /// <summary>
    /// Minute, second and day digits followed by ten characters. Each character is a digit or a
    /// letter, decided by PriteVan.RandomChance(0.3f).
    /// </summary>
    public static string ReturnUniqueString_Simple(string inPrefix)
    {
        string returnString = "";
        returnString += System.DateTime.Now.Minute.ToString();
        returnString += System.DateTime.Now.Second.ToString();
        returnString += System.DateTime.Now.Day.ToString();
        returnString += ReturnRandomLettersAndNumbers(10, 0.3f);
        return inPrefix + "_" + returnString;
    }

    public static string ReturnRandomLetters(int inCount)
    {
        string returnString = "";
        for (int i = 0; i < inCount; i++)
        {
            returnString += ReturnRandomLetter();
        }
        return returnString;
    }

    public static string ReturnRandomLettersAndNumbers(int inCount, float percentChanceNumberReturned)
    {
        string returnString = "";
        for (int i = 0; i < inCount; i++)
        {
            returnString += PriteVan.RandomChance(percentChanceNumberReturned) ? PriteVan.randNum(0, 9).ToString() : ReturnRandomLetter();
        }
        return returnString;
    }

    /// <summary>
    /// The letter is lowercased when RandomChance(0.5f) fails.
    /// </summary>
    public static string ReturnRandomLetter()
    {
        if (!PriteVan.RandomChance(0.5f))
        {
            return CapitalLetters[PriteVan.randNum(0, CapitalLetters.Length - 1)].ToLower();
        }
        return CapitalLetters[PriteVan.randNum(0, CapitalLetters.Length - 1)];
    }

    // change all numbers to random letters
    public static string JumbleString(string inString)
    {
        // Replace swaps every copy of a digit for the same letter within one call. For example, in
        // "5151" all 5s share one letter and all 1s share another.
        for (int i = 0; i <= 9; i++)
        {
            inString = inString.Replace(i.ToString(), ReturnRandomLetters(1));
        }
        return inString;
    }

    public static string CreateTimeString()
    {
        // Uses a 12-hour clock: hour 0 shows as 12, hours 13–23 as 1–11, minutes are zero-padded,
        // and "pm" starts at hour 12. For example, 13:05 gives "1:05 pm".
        return (System.DateTime.Now.Hour > 12 ? System.DateTime.Now.Hour - 12 : (System.DateTime.Now.Hour == 0 ? 12 : System.DateTime.Now.Hour)) + ":" + (System.DateTime.Now.Minute.ToString().Length > 1 ? "" : "0") + System.DateTime.Now.Minute.ToString() + " " + (System.DateTime.Now.Hour >= 12 ? "pm" : "am");
    }

    public static string CreateDateString()
    {
        // Month and day are unpadded, and the year is cut to its last two digits.
        return System.DateTime.Now.Month.ToString() + "/" + System.DateTime.Now.Day.ToString() + "/" + System.DateTime.Now.Year.ToString().Substring(2, 2);
    }



    /// <summary>
    /// Replaces each "[X]" in order. PLAYER becomes player one's name. TARGET or ENEMY becomes the
    /// speaker's kill target, or else its previous one. Anything else is looked up as a serial
    /// through Event_Manager. Unresolved names become empty, and "upper**" inside the brackets
    /// uppercases the result. Text outside brackets is copied, and an unclosed "[" leaves the rest
    /// as is.
    /// </summary>
    public static string ReplaceSerialNumbersWithName(Target_Object inSpeaker, string inString, bool replaceColor)
    {
        string returnString = "";
        if (!inString.Contains("["))
        {
            return inString;
        }
        while (inString.Length > 0)
        {
            int firstIndexes = inString.IndexOf("[");
            if (firstIndexes == -1)
            {
                returnString += inString;
                inString = "";
                continue;
            }

            int lastIndexes = inString.IndexOf("]", firstIndexes);
            if (lastIndexes == -1)
            {
                returnString += inString;
                inString = "";
                continue;
            }

            string fullSegment = inString.Substring(0, lastIndexes + 1);
            inString = inString.Remove(0, lastIndexes + 1);
            firstIndexes += 1;

            string serialSegment;
            string serialSegmentTrimmedUpper;
            serialSegment = serialSegmentTrimmedUpper = fullSegment.Substring(firstIndexes, lastIndexes - firstIndexes);
            bool upper = false;
            if (serialSegment.Contains("upper**"))
            {
                upper = true;
                serialSegment = serialSegment.Replace("upper**", "");
            }
            string replaceString = "";
            if (serialSegment == "PLAYER")
            {
                replaceString = Controller_Base.PlayerOne ? Controller_Base.PlayerOne.ReturnName() : "";
            }
            else
            {
                // With no speaker, TARGET and ENEMY fall through to the serial lookup.
                if (inSpeaker && (serialSegment == "TARGET" || serialSegment == "ENEMY"))
                {
                    if (inSpeaker.myController.myKillTarget)
                    {
                        replaceString = inSpeaker.myController.myKillTarget.ReturnName();
                    }
                    else
                    {
                        if (inSpeaker.myController.myPrevKillTarget)
                        {
                            replaceString = inSpeaker.myController.myPrevKillTarget.ReturnName();
                        }
                    }
                }
                else
                {
                    World_Object _wo = Event_Manager.ReturnObjectBySerial(serialSegment);
                    if (_wo)
                    {
                        replaceString = _wo.ReturnName();
                    }
                }
            }
            
            if(upper)
            {
                replaceString = replaceString.ToUpper();
            }
            // Matches the bracket text before "upper**" was removed, so the whole bracket
            // including that marker is replaced.
            fullSegment = fullSegment.Replace("[" + serialSegmentTrimmedUpper + "]", replaceString);

            returnString += fullSegment;
        }

        return returnString;
    }

    /// <summary>
    /// Interactive objects are checked first and show yellow. Combatants are white if neutral,
    /// light red outside the player's squad and light green inside it. Anything else is white.
    /// </summary>
    public static UnityEngine.Color ReturnRichtextColorByFaction(World_Object inObj)
    {
        if (typeof(Interactive_Base).IsAssignableFrom(inObj.GetType()))
        {
            return Color.yellow;
        }
        if (typeof(Combatant_Base).IsAssignableFrom(inObj.GetType()))
        {
            if ((inObj as Combatant_Base).myFaction == Factions.Neutral)
            {
                return Color.white;
            }
            if ((inObj as Combatant_Base).myData.mySquad != Squad_Main.playerSquad)
            {
                return new Color(1f, 0.6f, 0.6f);
            }
            return new Color(0.75f, 1f, 0.75f);
        }
        return Color.white;
    }

    /// <summary>
    /// Alpha is dropped. For example, (1, 0.6, 0.6) gives bytes 255, 153, 153, which becomes
    /// "&lt;color=#FF9999&gt;".
    /// </summary>
    public static string ColorizeString(string inSegment, Color inColor)
    {
        return "<color=" + String.Format("#{0:X2}{1:X2}{2:X2}", ToByte(inColor.r), ToByte(inColor.g), ToByte(inColor.b)) + ">" + inSegment + "</color>";
    }

    private static byte ToByte(float f)
    {
        // Clamping keeps the byte in 0–255; the cast truncates, so 0.75 gives 191, not 192.
        f = Mathf.Clamp01(f);
        return (byte)(f * 255);
    }



    /// <summary>
    /// Only strings starting with "*" are checked, and the first token found wins. In the start
    /// title, one or fewer waves remaining gives "Solo Wave" if none are complete yet, else "Final
    /// Wave". Otherwise it shows completed + 1, so 2 completed gives "Wave 3 Start". Text lines
    /// come from the rare list when RandomChance(.98f) fails.
    /// </summary>
    public static string CheckForAnnouncementReplace(string inString)
    {
        if (inString == "" || inString.Substring(0, 1) != "*")
        {
            return inString;
        }
        if (inString.Contains("ARENA_START_TITLE"))
        {
            if (Wave_Manager.CountMissionWavesRemaining() <= 1)
            {
                if (Wave_Manager.currentManager.missionWavesComplete <= 0)
                {
                    return " - - Solo Wave - - ";
                }
                return " - - Final Wave - - ";
            }
            return " - - Wave " + (Wave_Manager.currentManager.missionWavesComplete + 1) + " Start - -";
        }
        if (inString.Contains("ARENA_START_TEXT"))
        {
            return PriteVan.RandomElement(PriteVan.RandomChance(.98f) ? Arena_Manager.roundStartText : Arena_Manager.roundStartText_Rare);
        }
        if (inString.Contains("ARENA_END_TITLE"))
        {
            if (Wave_Manager.CountMissionWavesRemaining() <= 0)
            {
                return " - - Final Wave Complete - - ";
            }
            return " - - Wave " + Wave_Manager.currentManager.missionWavesComplete + " Complete - -";
        }
        if (inString.Contains("ARENA_END_TEXT"))
        {
            return PriteVan.RandomElement(PriteVan.RandomChance(.98f) ? Arena_Manager.roundEndText : Arena_Manager.roundEndText_Rare);
        }
        return inString;
    }


    /// <summary>
    /// Calls GetTextPart from where the previous block ended until it returns null. For example,
    /// "a{b{c}}d{e}" yields "{b{c}}" then "{e}".
    /// </summary>
    public static List<string> GetAllTextParts(string inString, string charOpen = "{", string charClose = "}")
    {
        List<string> returnList = new List<string>();
        string currentPart = "";
        int position = 0;
        while (currentPart != null)
        {
            currentPart = GetTextPart(inString, position, out position, charOpen, charClose);
            if (currentPart != null)
            {
                returnList.Add(currentPart);
            }
        }
        return returnList;
    }

        /// <summary>
        /// Moves inStart to the next charOpen, then walks opens and closes, tracking depth in plus
        /// until it returns to 0. It returns the block with its delimiters and sets outEndIndex
        /// just past it. For "a{b{c}}d{e}" from 0, depth goes 1, 2, 1, 0 and the result is "{b{c}}"
        /// with end 7. It returns null when no open is found, a close is missing, or 500000 steps
        /// pass.
        /// </summary>
        public static string GetTextPart(string inString, int inStart, out int outEndIndex, string charOpen = "{", string charClose = "}")
    {
        int plus = 0;
        if (inString.Length > inStart)
        {
            if (inString.Substring(inStart, 1) != charOpen)
            {
                inStart = inString.IndexOf(charOpen, inStart);
            }
        }
        outEndIndex = inStart;
        int errorCount = 0;
        while (inString.Length > 0 && inStart >= 0 && errorCount < 500000)
        {
            errorCount++;
            int nextOpen = inString.IndexOf(charOpen, outEndIndex);
            int nextClose = inString.IndexOf(charClose, outEndIndex);
            if (nextClose == -1)
            {
                break;
            }
            // With no further open, nextOpen is placed just past the close so the close branch
            // runs.
            if (nextOpen == -1)
            {
                nextOpen = nextClose + 1;
            }
            if (nextClose < nextOpen)
            {
                plus--;
                outEndIndex = nextClose + 1;
            }
            else if (nextOpen < nextClose)
            {
                plus++;
                outEndIndex = nextOpen + 1;
            }
            if (plus == 0)
            {
                return inString.Substring(inStart, outEndIndex - (inStart));
            }
        }
        return null;
    }

    #endregion
}
