/*
 * Drives a studio-audience soundtrack. Player squad callbacks trigger reaction sounds through
 * Audio_Manager and crossfade every audience Animator. Sometimes the host character also speaks a
 * shuffled line. A single static instance, currentLaughTrack, receives the static calls, and
 * static calls that reach it check first that it exists. Reactions are rate-limited by scaled
 * scene time. Host chatter needs a longer timer plus a random roll. Win lines bypass both and lock
 * narration until they are spoken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Laugh_Track : MonoBehaviour
{
    public List<Animator> Audience = new List<Animator>();
    public enum AudienceReaction { Applause, ApplauseBig, Boo, Laugh, Woah, Groan }
    static Laugh_Track currentLaughTrack;

    [EventRef]
    public string SFX_Applause;
    [EventRef]
    public string SFX_ApplauseBig;
    [EventRef]
    public string SFX_Boo;
    [EventRef]
    public string SFX_Laugh;
    [EventRef]
    public string SFX_Woah;
    [EventRef]
    public string SFX_Groan;

    public StudioEventEmitter_Belvelia StandingOvation;
    public Char_DataAssigner Host;

    float frame_LastHype = -1;
    float frame_LastHost = -1;

    AudienceReaction lastReact;

    void Awake()
    {
        // Only the older component is destroyed, not its GameObject, and the newest Awake always
        // becomes the current instance.
        if (currentLaughTrack)
            Destroy(currentLaughTrack);

        currentLaughTrack = this;
    }

    public static void PlayAudienceEffect(AudienceReaction inReaction)
    {
        PlayAudienceEffect(inReaction, false);
    }

    public static void PlayAudienceEffect(AudienceReaction inReaction, bool skipCheck)
    {
        if (currentLaughTrack)
            currentLaughTrack.PlayAudienceEffect_Local(inReaction, skipCheck);
    }

    void PlayAudienceEffect_Local(AudienceReaction inReaction, bool skipCheck)
    {
        if (!skipCheck)
        {
            // A reaction is dropped while under a threshold of 30 since the last accepted one. The
            // threshold doubles to 60 when the same reaction repeats, so Laugh after Laugh must
            // wait twice as long as Laugh after Boo.
            if (PriteVan.ScaledTimerFrameNotReached(frame_LastHype, lastReact == inReaction ? 30 * 2 : 30))
                return;
        }

        switch (inReaction)
        {
            case AudienceReaction.Applause:
                PlayReaction(SFX_Applause, 4);
                break;
            case AudienceReaction.ApplauseBig:
                PlayReaction(SFX_ApplauseBig, 2);
                break;
            case AudienceReaction.Boo:
                PlayReaction(SFX_Boo, 2);
                break;
            case AudienceReaction.Laugh:
                PlayReaction(SFX_Laugh, 2);
                break;
            case AudienceReaction.Woah:
                PlayReaction(SFX_Woah, 1.5f);
                break;
            case AudienceReaction.Groan:
                PlayReaction(SFX_Groan, 3);
                break;
        }

        Hurray();

        // The timestamp and last reaction update only for reactions that pass the limit, so
        // dropped reactions do not extend the cooldown.
        frame_LastHype = Game_Manager.timeInSceneScaled;
        lastReact = inReaction;
    }

    void PlayReaction(string inReaction, float inVol)
    {
        Audio_Manager.PlayAmbient(inReaction, inVol);
    }

    /// <summary>
    /// The three Hurray methods differ only in their target state. Each crossfades every audience
    /// Animator on layer 0 over 0.2 of normalized transition time.
    /// </summary>
    void Hurray()
    {
        for (int i = 0; i < Audience.Count; i++)
        {
            Audience[i].CrossFade("Hurray", 0.2f, 0);
        }
    }

    void HurrayForever()
    {
        for (int i = 0; i < Audience.Count; i++)
        {
            Audience[i].CrossFade("HurrayLoop", 0.2f, 0);
        }
    }

    void HurrayEnd()
    {
        for (int i = 0; i < Audience.Count; i++)
        {
            Audience[i].CrossFade("Idle", 0.2f, 0);
        }
    }

    #region EventLogic

    /// <summary>
    /// Each shuffled list is consumed from the front. When empty, it is refilled with a fresh
    /// shuffle of its originals, so every line is used once per cycle. The lists are static and
    /// survive replacement of the instance.
    /// </summary>
    static List<string> ShuffledLines = new List<string>();
    static string[] HostLines =
    {
        "That's gonna leave a mark!",
        "Make some noise, folks!",
        "Things are heating up!",
        "Oh no!",
        "Oh YES!",
        "Oh, mama!",
        "THAT one's done for!",
        "Good NIGHT!",
        "That's what I'm talking about!",
        "Let's hear it, folks!",
        "Monster kill!",
        "Rocked 'em!",
        "Say goodbye to <i>that</i> one!",
        "Catch ya' later!",
        "Get 'em outta here!",
        "Save some for the rest of us!",
        "I'd buy that for a dollar!",
        "You can take <i>that</i> to the bank!",
        "Ouch! Game over!",
        "Nasty! Did everyone see that?!",
        "Finished 'em!",
        "We're running out of guys here!",
        "Hurt 'em plenty!",
        "The Cylinder is HUNGRY!",
    };

    static List<string> ShuffledLines_Win = new List<string>();
    static string[] HostLines_Win =
    {
        "They've done it again!",
        "Absolutely unbelievable!",
        "We have a winner, folks!",
        "Let's hear some noise, ladies and gents!",
        "What a prodigious performance!",
        "It doesn't get any better than that, folks!",
        "That's a wrap!",
        "I don't believe it! Holy cow!",
        "What an upset! That was incredible!",
        "Do we have a new champion in the making, folks?!",
        "I hope you folks were watching, because I fell out of my seat!",
        "Impossible! Just impossible, folks!",
        "Applause! Cue the applause!",
        "It can't be over...we want more!",
        "Devastating exhibition!",
        "That was one for the history books, people!",
        "And that's time!",
        "Even better than the last performance!",
        "Clap those hands people!",
        "The Cylinder has had its fill!",
    };


    #region Listeners

    /// <summary>
    /// Clearing first stops repeated calls from stacking duplicate handlers. Corpus loss is hooked
    /// for every squadmate, while ragdoll and big-kill are hooked only for entries flagged
    /// amPlayer.
    /// </summary>
    public static void ApplyLaughTrackEventsToPlayer()
    {
        ClearLaughTrackEvents();
        foreach (Combatant_Base thisPlayer in Squad_Main.playerSquad.ReturnSquadmateSprites())
        {
            thisPlayer.myAction_CorpusLoss += LaughTrack_PlayerCorpusLoss;

            if (thisPlayer.amPlayer)
                thisPlayer.myAction_Ragdolled += LaughTrack_PlayerRagdoll;

            if (thisPlayer.amPlayer)
                thisPlayer.myAction_BigKill += LaughTrack_PlayerBigKill;
        }
    }

    public static void ClearLaughTrackEvents()
    {
        foreach (Combatant_Base thisPlayer in Squad_Main.playerSquad.ReturnSquadmateSprites())
        {
            thisPlayer.myAction_CorpusLoss -= LaughTrack_PlayerCorpusLoss;
            thisPlayer.myAction_Ragdolled -= LaughTrack_PlayerRagdoll;
            thisPlayer.myAction_BigKill -= LaughTrack_PlayerBigKill;
        }
    }

    public static void LaughTrack_PlayerRagdoll()
    {
        // Laugh is rolled first, and only if that roll fails does a second roll choose between
        // Woah and Groan.
        PlayAudienceEffect(PriteVan.RandomChance(0.3f) ? AudienceReaction.Laugh :
            (PriteVan.RandomChance(0.5f) ? AudienceReaction.Woah : AudienceReaction.Groan));
    }

    public static void LaughTrack_PlayerBigKill()
    {
        PlayAudienceEffect(PriteVan.RandomChance(0.2f) ? AudienceReaction.Woah :
            (PriteVan.RandomChance(0.3f) ? AudienceReaction.Laugh : AudienceReaction.Applause));

        HostChatter();
    }

    public static void LaughTrack_PlayerCorpusLoss()
    {
        // Passes skipCheck true, so corpus-loss reactions ignore the reaction cooldown.
        PlayAudienceEffect(PriteVan.RandomChance(0.3f) ? AudienceReaction.Woah :
        PriteVan.RandomChance(0.5f) ? AudienceReaction.Groan : AudienceReaction.Boo, true);

    }

    public static void ArenaWin_Wave()
    {
        if (!currentLaughTrack)
            return;

        // Win lines skip the chatter timer and random gate, and they lock narration until the line
        // is spoken.
        HostChatter(ShuffledLines_Win, HostLines_Win, true);
    }

    public static void ArenaWin_Final()
    {
        if (!currentLaughTrack)
            return;

        // ArenaReset reverses this by fading the ovation out and sending the audience back to
        // Idle.
        currentLaughTrack.StandingOvation.FadeIn(0.2f);
        currentLaughTrack.StandingOvation.Play();
        currentLaughTrack.HurrayForever();
    }

    public static void ArenaReset()
    {
        if (!currentLaughTrack)
            return;

        currentLaughTrack.StandingOvation.FadeOut(0.2f);
        currentLaughTrack.HurrayEnd();
    }

    #endregion


    static void HostChatter()
    {
        if (!currentLaughTrack)
            return;

        HostChatter(ShuffledLines, HostLines, false);
    }

    static void HostChatter(List<string> inShuffleList, string[] inOriginals, bool skipCheck)
    {
        // While a locked win line is pending, any chatter is refused, including another win line.
        // Ordinary chatter also needs the 30 * 70 host timer to have passed, and it only proceeds
        // when RandomChance(0.8f) returns false.
        if (currentLaughTrack.narrationLocked
            || (!skipCheck && (PriteVan.ScaledTimerFrameNotReached(currentLaughTrack.frame_LastHost, 30 * 70) || PriteVan.RandomChance(0.8f))))
            return;


        if (inShuffleList.Count == 0)
        {
            inShuffleList.AddRange(inOriginals);
            PriteVan.ShuffleList<string>(inShuffleList);
        }

        // The line has already been passed to the coroutine, so removing it from the list right
        // after does not change what is spoken.
        currentLaughTrack.StartCoroutine(NarrateDelay(inShuffleList[0], skipCheck));
        inShuffleList.RemoveAt(0);

        // Win lines update this timestamp too, so they also push back the next ordinary chatter.
        currentLaughTrack.frame_LastHost = Game_Manager.timeInSceneScaled;

    }

    static IEnumerator NarrateDelay(string inLine, bool amLocked)
    {
        currentLaughTrack.sayLine = inLine;
        // narrationLocked is true only for win lines. HostPreparingToSpeak reports it until the
        // line is handed to UI_Narration.
        currentLaughTrack.narrationLocked = amLocked;

        // WaitForSeconds runs on scaled time, so the delay stretches or pauses with
        // Time.timeScale.
        yield return new WaitForSeconds(PriteVan.randNum(5, 1) / 10f);

        // For win lines, big applause plays just before the host speaks and bypasses the reaction
        // cooldown.
        if (amLocked)
            PlayAudienceEffect(AudienceReaction.ApplauseBig, true);

        // The text spoken is the line this call was given, so a later call made during the delay
        // cannot replace it.
        UI_Narration.NarrateLine(currentLaughTrack.Host.ReturnMyCreatedChar(), inLine, VoiceTypes.Laugh, true);

        if (amLocked)
            currentLaughTrack.narrationLocked = false;
    }

    string sayLine;
    bool narrationLocked;

    public static bool HostPreparingToSpeak()
    {
        return currentLaughTrack && currentLaughTrack.narrationLocked;
    }

    #endregion ~ EventLogic
}
