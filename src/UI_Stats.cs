/*
 * Character stats window. Init links it to a profile and stores the character, and both Init and
 * UpdateMe_CharacterRefresh then refresh the text and rebuild the corpus blocks. UpdateCorpus
 * clears the old blocks and clones one block per corpus index, up to and including the active
 * index on the character's corpus track.
 */
using System.Collections.Generic;
using UnityEngine.UI;


public class UI_Stats : UI_Window
{
    private Char_Data myChar;

    public Text[] valuesAttribute = new Text[4];
    public Text[] valuesSub = new Text[6];
    public Text[] valuesXP = new Text[4];

    public Text valueTitle;
    public Text valueTac;
    public Text valueEncumb;
    public Text valueArmorBody;
    public Text valueArmorBody_Back;
    public Text valueArmorHead;
    public Text valueArmorHead_Back;
    public UnityEngine.RectTransform corpusPrefab;
    [UnityEngine.Space(20)]
    private List<UnityEngine.RectTransform> corpusBlocks = new List<UnityEngine.RectTransform>();


    public UI_Ref_Storage iconOrigin;
    public UI_Ref_Storage iconCareer;
    public UI_Ref_Storage iconSubCareer;
    public UI_Ref_Storage iconLegendary;





    public void Init(Char_Data inChar, UI_Profile inProfile)
    {
        LinkToUIProfile(inProfile);

        myChar = inChar;
        UpdateText();
        UpdateCorpus();
    }

    public void UpdateMe_CharacterRefresh(Char_Data inChar)
    {
        myChar = inChar;
        UpdateText();
        UpdateCorpus();
    }



    public void OpenMe()
    {
        gameObject.SetActive(true);

        // Nothing to show before a character is set. Reopening refreshes only the text, not the
        // corpus blocks.
        if (myChar == null)
            return;

        UpdateText();
    }
    public void CloseMe()
    {
        gameObject.SetActive(false);
    }



    public void UpdateText()
    {

    }

    public void UpdateCorpus()
    {
        // The template is turned on so its clones start active, then hidden again at the end. An
        // active corpus index of 2 gives three blocks.
        corpusPrefab.gameObject.SetActive(true);

        while (corpusBlocks.Count > 0)
        {
            Destroy(corpusBlocks[0].gameObject);
            corpusBlocks.RemoveAt(0);
        }

        corpusBlocks = new List<UnityEngine.RectTransform>();
        int max = Health_Manager.ReturnActiveCorpusIndex(myChar.myCorpusTrack) + 1;

        for (int loop = 0; loop < max; ++loop)
        {
            UnityEngine.RectTransform cloneBlock = Instantiate(corpusPrefab);
            // Passing false keeps the clone's local layout values under the template's parent.
            cloneBlock.SetParent(corpusPrefab.parent, false);
            corpusBlocks.Add(cloneBlock);
        }

        corpusPrefab.gameObject.SetActive(false);
    }
}
