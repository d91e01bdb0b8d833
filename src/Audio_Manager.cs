/*
 * Maps gameplay sound categories (reload, hits, armor, footsteps, voices, menu buttons) to FMOD
 * event paths and plays them as one-shot events, either at a world point, at the shared sound
 * receiver point, or attached to a GameObject through an emitter component. Each enum-based
 * PlaySound overload fills the shared static thisPath through a switch and hands it to a
 * CreateFMODEvent_* helper. That helper runs the gates (SFX toggle, non-empty path and, for
 * positional and object sounds, scene timing) before calling FMODUnity.RuntimeManager. Volume is
 * scaled by the static multipliers kept here. Room-aware overloads drop sounds from rooms other
 * than the one the camera shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class Audio_Manager
{
    #region Event System
    /// <summary>
    /// Each AudioEvent spawned by the generic PlaySoundEvent is added here; being a HashSet, it
    /// holds each instance at most once.
    /// </summary>
    public static HashSet<SubClass.AudioEvent> allEvents = new HashSet<SubClass.AudioEvent>();

    /// <summary>
    /// Keys for PlaySoundEvent(SoundEvents); a value spawns an event only if that method's switch
    /// has a case for it.
    /// </summary>
    public enum SoundEvents { Helicopter }
    #endregion

    #region Volume Stuff

    /// <summary>
    /// Thin wrapper over one FMOD event instance; myEventInstance must be assigned before any
    /// method is called, since each one calls straight into it.
    /// </summary>
    public class AudioTrack
    {
        public enum Conditions { None, Time, PreviousTimestamp, PreviousFinished }

        public FMOD.Studio.EventInstance myEventInstance;

        public Conditions myCondition;

        public void Play() { myEventInstance.start(); }

        public void Volume(float inVol) { myEventInstance.setVolume(inVol); }

        /// <summary>
        /// Starts the instance first and then sets the volume, so the level is applied to an
        /// instance that is already running.
        /// </summary>
        public void Play(float inVol) { Play(); Volume(inVol); }

        public void Stop()
        {
            myEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        public void End()
        {
            Stop();
            // Stop allows a fade-out, and release lets FMOD free the instance once it has stopped;
            // the handle should not be started again after End.
            myEventInstance.release();
        }

    }
    /// <summary>
    /// Fixed boost applied on top of the user's SFX and master sliders inside VolumeMult_SFX.
    /// </summary>
    public static float GlobalVolMod_SFX = 2;
    public static float GlobalVolMod_Voices = 1.25f;

    /// <summary>
    /// Product of the boost and both sliders; with defaults, 2 * 1 * 1 = 2, so a call with inVol
    /// 0.5 reaches FMOD at 1.0.
    /// </summary>
    public static float VolumeMult_SFX { get { return GlobalVolMod_SFX * Volume_SFX * Volume_Master; } }

    public static float Volume_Master = 1;
    public static float Volume_SFX = 1f;
    public static float Volume_Voices = 0.75f;

    /// <summary>
    /// Unlike VolumeMult_SFX this leaves out Volume_Master; with defaults it is 0.75 * 1.25 =
    /// 0.9375.
    /// </summary>
    public static float VolumeMult_Voices { get { return Volume_Voices * GlobalVolMod_Voices; } }
    #endregion

    #region On/Off
    /// <summary>
    /// Read by every play path in this class, including menu, ambient and sound-event spawns; false
    /// makes them all return without playing.
    /// </summary>
    public static bool SFX_On = true;
    public static bool Voices_On = true;
    #endregion

    #region Sounds

    #region PlaySound Helper
    /// <summary>
    /// Scratch path shared by all the enum PlaySound overloads; each one resets or overwrites it
    /// before use, so its value between calls carries no meaning.
    /// </summary>
    static string thisPath = "";

    public enum ReloadSounds
    {
        MagDrop,
        MagGrab,
        MagInsert,
        ShotgunInsert,
        Lock1,
        Lock2,
        Lock1_Shotgun,
        Lock2_Shotgun,
        Lock1_Revolver,
        NoAmmo
    }

    public static void PlaySound(ReloadSounds inSound, Vector3 inLocation, float inVol)
    {
        // Reset first, so any enum value without a case below leaves the path empty; the path
        // check then rejects it and nothing plays.
        thisPath = "";

        switch (inSound)
        {
            case ReloadSounds.MagDrop:
                thisPath = "/MechanicalFoley/Mags/MagOut";
                break;
            case ReloadSounds.MagGrab:
                thisPath = "/MechanicalFoley/Gun Handling/UnholsterPistol";
                break;
            case ReloadSounds.MagInsert:
                thisPath = "/MechanicalFoley/Gun Handling/Gun Handling-14";
                break;
            case ReloadSounds.ShotgunInsert:
                thisPath = "/MechanicalFoley/Gun Handling/Gun Handling-7";
                break;
            case ReloadSounds.Lock1:
                thisPath = "/MechanicalFoley/Gun Handling/Gun Handling-9";
                break;
            case ReloadSounds.Lock2:
                thisPath = "/MechanicalFoley/Gun Handling/Gun Handling-12";
                break;
            case ReloadSounds.Lock2_Shotgun:
                thisPath = "/MechanicalFoley/Gun Handling/ShotgunPumpUp";
                break;
            case ReloadSounds.Lock1_Revolver:
                thisPath = "/Combat/Guns/Misc/RevolverSpin";
                break;
            case ReloadSounds.NoAmmo:
                thisPath = "/MechanicalFoley/Gun Handling/Gun Handling-10";
                break;
        }
        // Positional play at inLocation, subject to the SFX toggle, the scene-timing gate and the
        // disableSounds setting.
        CreateFMODEvent_Sound(thisPath, inLocation, inVol);
    }
    #endregion

    #region Hit Sounds



    /// <summary>
    /// Hit, swing and block categories; the five-entry tier tables below are built from these
    /// values.
    /// </summary>
    public enum HitSounds
    {
        High5,
        Blunt_Tiniest,
        Blunt_Tiny,
        Blunt_Light,
        Blunt_Mid,
        Blunt_Heavy,
        Slash_Tiny,
        Slash_Light,
        Pierce_Light,
        Slash_Mid,
        Slash_Heavy,
        Pierce,
        Slosh,
        Crunch,
        Squirt,
        Swing_Light,
        Swing_Mid,
        Swing_Big_Blade,
        Swing_Big_Blunt,
        Swing_Light_Blade,
        Swing_Mid_Blade,
        Swing_Mid_Blunt,
        Block_Blade_Light,
        Block_Blade_Mid,
        Block_Blade_Heavy,
        Block_Blunt_Light,
        Block_Blunt_Mid,
        Block_Blunt_Heavy,
        Crit,
        Bite,
        Block_Shield,
        Shock,
        DismemberWet,
        Block_Bullet
    }

    /// <summary>
    /// Tier tables are indexed 0 to 4 from lightest to heaviest; for example hit_Slash[2] is
    /// Slash_Mid, and indexes 3 and 4 both give Slash_Heavy. Any index of 5 or more throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static HitSounds[] hit_Slash = new HitSounds[]
    {
        HitSounds.Slash_Tiny,HitSounds.Slash_Light,HitSounds.Slash_Mid, HitSounds.Slash_Heavy, HitSounds.Slash_Heavy
    };

    /// <summary>
    /// Reuses the slash sounds at both ends and uses Pierce_Light for the two middle tiers.
    /// </summary>
    public static HitSounds[] hit_Pierce = new HitSounds[]
    {
        HitSounds.Slash_Tiny,HitSounds.Slash_Light,HitSounds.Pierce_Light, HitSounds.Pierce_Light, HitSounds.Slash_Heavy
    };

    public static HitSounds[] hit_Blunt = new HitSounds[]
    {
        HitSounds.Blunt_Tiniest,HitSounds.Blunt_Tiny,HitSounds.Blunt_Light, HitSounds.Blunt_Mid, HitSounds.Blunt_Heavy
    };

    /// <summary>
    /// Swing tables repeat entries, so neighbouring tiers can sound the same; swing_Slash[0] and
    /// [1] are both Swing_Light_Blade.
    /// </summary>
    public static HitSounds[] swing_Slash = new HitSounds[]
    {
        HitSounds.Swing_Light_Blade,HitSounds.Swing_Light_Blade,HitSounds.Swing_Mid_Blade, HitSounds.Swing_Mid_Blade, HitSounds.Swing_Big_Blade
    };
    public static HitSounds[] swing_Blunt = new HitSounds[]
    {
        HitSounds.Swing_Light,HitSounds.Swing_Light,HitSounds.Swing_Mid, HitSounds.Swing_Mid_Blunt, HitSounds.Swing_Big_Blunt
    };

    /// <summary>
    /// Block tables pair tiers 0–1 and 2–3 on the same sound, with a distinct heavy sound only at
    /// tier 4.
    /// </summary>
    public static HitSounds[] block_Slash = new HitSounds[]
    {
        HitSounds.Block_Blade_Light,HitSounds.Block_Blade_Light,HitSounds.Block_Blade_Mid, HitSounds.Block_Blade_Mid, HitSounds.Block_Blade_Heavy
    };
    public static HitSounds[] block_Blunt = new HitSounds[]
    {
        HitSounds.Block_Blunt_Light,HitSounds.Block_Blunt_Light,HitSounds.Block_Blunt_Mid, HitSounds.Block_Blunt_Mid, HitSounds.Block_Blunt_Heavy
    };

    /// <summary>
    /// Values are split by prefix across ReturnSound_Draw, ReturnSound_Stow and ReturnSound_Fall;
    /// passing a Stow value to ReturnSound_Draw, for example, returns the empty string.
    /// </summary>
    public enum ItemSounds
    {
        Draw_Blade,
        Draw_Knife,
        Draw_Gun_Small,
        Draw_Gun_Med,
        Draw_Blunt,
        Stow_Blade,
        Stow_Knife,
        Stow_Gun_Small,
        Stow_Gun_Med,
        Stow_Blunt,
        Fall_Blade,
        Fall_Gun_Light,
        Fall_Gun_Heavy,
        Fall_Blunt,
        Fall_Knife,
    }

    /// <summary>
    /// Getting the path through ReturnSound keeps one mapping that callers can also read without
    /// playing anything.
    /// </summary>
    public static void PlaySound(HitSounds inCategory, Vector3 inLocation, float inVol = 1f)
    {
        thisPath = ReturnSound(inCategory);

        CreateFMODEvent_Sound(thisPath, inLocation, inVol);
    }

    /// <summary>
    /// Returns the path without the "event:" prefix, which FixForEventPath adds at play time; a
    /// value with no case falls through to the empty string, so PlaySound then plays nothing.
    /// </summary>
    public static string ReturnSound(HitSounds inCategory)
    {
        switch (inCategory)
        {
            case HitSounds.Swing_Light:
                return "/Combat/Swipes/SmallSwing";

            case HitSounds.Swing_Light_Blade:
                return "/Combat/Melee/Blades/DaggerWhip";

            case HitSounds.Swing_Mid:
                return "/Combat/Swipes/MidSwing";
            case HitSounds.Swing_Mid_Blade:
                return "/Combat/Melee/Blades/SwordWhip";
            case HitSounds.Swing_Mid_Blunt:
                return "/Combat/Melee/Blunts/Blunt Woosh";
            case HitSounds.Swing_Big_Blade:
                return "/Combat/Melee/Blades/DragonSlayerWhoosh";
            case HitSounds.Swing_Big_Blunt:
                return "/Combat/Melee/Blades/DragonSlayerWhoosh";
            case HitSounds.Blunt_Tiniest:
                return "/Combat/Melee/Hand To Hand/LittleHit";
            case HitSounds.Blunt_Tiny:
                return "/Combat/Melee/Hand To Hand/QuickComboPunch";
            case HitSounds.Blunt_Light:
                return "/Combat/Melee/Hand To Hand/Hit";
            case HitSounds.Blunt_Mid:
                return "/Combat/Melee/Hand To Hand/BigHit";
            case HitSounds.Blunt_Heavy:
                return "/Combat/Melee/Hand To Hand/Kick";
            case HitSounds.Slash_Tiny:
                return "/Combat/Melee/Blades/LittleStab";
            case HitSounds.Slash_Light:
                return "/Combat/Melee/Blades/LittleSwordSlice";
            case HitSounds.Pierce_Light:
                return "/Combat/Melee/Blades/Stab";
            case HitSounds.Slash_Mid:
                return "/Combat/Melee/Blades/SwordSlice";
            case HitSounds.Slash_Heavy:
                return "/Combat/Executions/ExecutionLowEndComboFinisher";
            case HitSounds.Block_Blade_Light:
                return "/Combat/Melee/Blades/SwordBlock";
            case HitSounds.Block_Blade_Mid:
                return "/Combat/Melee/Blades/SwordBlock";
            case HitSounds.Block_Blade_Heavy:
                return "/Combat/Melee/Blades/BigBladeBlock";
            case HitSounds.Block_Blunt_Light:
                return "/Combat/Richochet/Ricochet HITS";
            case HitSounds.Block_Blunt_Mid:
                return "/Combat/Melee/Blunts/Blunt Block";
            case HitSounds.Block_Blunt_Heavy:
                return "/Combat/Melee/Blunts/BigBluntBlock";
            case HitSounds.Block_Shield:
                return "/Combat/Misc/ArmorSheild Block";
            case HitSounds.Crunch:
                return "/Combat/Bloody/BoneBreak";
            case HitSounds.Squirt:
                return "/Combat/Bloody/Squirt";
            case HitSounds.Slosh:
                return "/Combat/Bloody/Slosh";
            case HitSounds.DismemberWet:
                return "/Combat/Bloody/Dismember";
            case HitSounds.Crit:
                return "/Combat/Executions/ExecutionCombo";
            case HitSounds.Bite:
                return "/Combat/Executions/ExectionGore";
            case HitSounds.Pierce:
                return "/Combat/Melee/Blades/Stab";
            case HitSounds.Shock:
                return "/Combat/Melee/Science Fiction/Arc Blade/PN2ArcBladeImpact";
        }

        return "";
    }

    public enum ArmorSounds
    {
        Ricochet,
        ArmorReflect,
        ArmorStop
    }

    public static void PlaySound(ArmorSounds inCategory, Vector3 inLocation, float inVol = 1f)
    {
        // Starts empty and the matching case appends exactly one path, so the result is just that
        // path; an unmatched value stays empty and is rejected.
        thisPath = "";

        switch (inCategory)
        {
            case ArmorSounds.Ricochet:
                thisPath += "/Combat/Richochet/Richochet";
                break;
            case ArmorSounds.ArmorStop:
                thisPath += "/Combat/Richochet/Thick Bullet Impact";
                break;
            case ArmorSounds.ArmorReflect:
                thisPath += "/Combat/Richochet/Richochet Sheild";
                break;
        }

        CreateFMODEvent_Sound(thisPath, inLocation, inVol);
    }

    /// <summary>
    /// Only the Draw_* values have cases here; any other ItemSounds value returns the empty string.
    /// </summary>
    public static string ReturnSound_Draw(ItemSounds inCategory)
    {
        switch (inCategory)
        {
            case ItemSounds.Draw_Blade:
                return "/Combat/Melee/Blades/SwordDraw";
            case ItemSounds.Draw_Knife:
                return "/Combat/Melee/Blades/DaggerStow";
            case ItemSounds.Draw_Gun_Small:
                return "/MechanicalFoley/Gun Handling/UnholsterPistol";
            case ItemSounds.Draw_Gun_Med:
                return "/MechanicalFoley/Gun Handling/UnholsterMG";
            case ItemSounds.Draw_Blunt:
                return "/Combat/Melee/Blunts/Blunt Handling/Blunt Handling-0";
        }
        return "";
    }

    /// <summary>
    /// Only the Stow_* values match; the knife shares its path with Draw_Knife.
    /// </summary>
    public static string ReturnSound_Stow(ItemSounds inCategory)
    {
        switch (inCategory)
        {
            case ItemSounds.Stow_Blade:
                return "/Combat/Melee/Blades/SwordStow";
            case ItemSounds.Stow_Knife:
                return "/Combat/Melee/Blades/DaggerStow";
            case ItemSounds.Stow_Gun_Small:
                return "/MechanicalFoley/Gun Handling/HolsterPistol";
            case ItemSounds.Stow_Gun_Med:
                return "/MechanicalFoley/Gun Handling/HolsterMG";
            case ItemSounds.Stow_Blunt:
                return "/Combat/Melee/Blunts/Blunt Handling/Blunt Handling-3";
        }
        return "";
    }


    /// <summary>
    /// Only the Fall_* values match; the light gun path is also used by the menu Drop button.
    /// </summary>
    public static string ReturnSound_Fall(ItemSounds inCategory)
    {
        switch (inCategory)
        {
            case ItemSounds.Fall_Blade:
                return "/Combat/Melee/Blades/SwordDrop";
            case ItemSounds.Fall_Knife:
                return "/Combat/Melee/Blades/DaggerDrop";
            case ItemSounds.Fall_Gun_Light:
                return "/MechanicalFoley/Gun Dropping/GunDropLight";
            case ItemSounds.Fall_Gun_Heavy:
                return "/MechanicalFoley/Gun Dropping/GunDropHeavy";
            case ItemSounds.Fall_Blunt:
                return "/Combat/Melee/Blunts/BluntDrop";
        }
        return "";
    }
    #endregion

    #region Terrain Moving
    public enum TerrainSounds
    {
        Fall_Light,
        Fall_Land,
        Fall_Heavy,
        Step_Stone,
        Step_Pavement,
        Step_Wood,
        Step_Metal,
        Run_Metal,
        Run_Pavement,
        Jump_Up,
        Jump_Land,
        Heavy_Land
    }

    /// <summary>
    /// Footstep, run, jump and fall sounds all take the positional route, so none of them play
    /// during the first part of a scene or while a scene loads.
    /// </summary>
    public static void PlaySound(TerrainSounds inCategory, Vector3 inLocation, float inVol = 1f)
    {
        thisPath = "";

        switch (inCategory)
        {
            case TerrainSounds.Fall_Light:
                thisPath += "/Combat/Falls/Fall"; break;
            case TerrainSounds.Fall_Land:
                thisPath += "/Combat/Falls/MidFall"; break;

            case TerrainSounds.Fall_Heavy:
                thisPath += "/Combat/Falls/BiggerFall"; break;

            case TerrainSounds.Step_Stone:
                thisPath += "/Foley/Footsteps/Footstep_Stone";
                break;

            case TerrainSounds.Step_Pavement:
                thisPath += "/Foley/Footsteps/FootstepPavement";
                break;

            case TerrainSounds.Step_Wood:
                thisPath += "/Foley/Footsteps/FootstepWood";
                break;

            case TerrainSounds.Step_Metal:
                thisPath += "/Foley/Footsteps/FootstepMetal";
                break;

            case TerrainSounds.Run_Metal:
                thisPath += "/Foley/Footsteps/RunstepMetal";
                break;
            case TerrainSounds.Run_Pavement:
                thisPath += "/Foley/Footsteps/RunstepPavement";
                break;
            case TerrainSounds.Jump_Up:
                thisPath += "/Foley/Char Movement/Jump";
                break;
            case TerrainSounds.Jump_Land:
                thisPath += "/Foley/Char Movement/Landing";
                break;
            case TerrainSounds.Heavy_Land:
                thisPath += "/Characters/MAG/MAGRun";
                break;
        }

        CreateFMODEvent_Sound(thisPath, inLocation, inVol);
    }
    #endregion

    #region Player Voices
    /// <summary>
    /// Human and zombie variants are chosen by separate values; AttackBig_Zed and Attack_Zed map to
    /// the same path.
    /// </summary>
    public enum VoiceSounds
    {
        Attack,
        AttackBig,
        Grunt,
        Death,
        Pain,
        Attack_Zed,
        AttackBig_Zed,
        Grunt_Zed,
        Death_Zed,
        Pain_Zed,
    }
    /// <summary>
    /// Voice lines go through the same SFX helper, so they are gated by SFX_On and scaled by
    /// VolumeMult_SFX.
    /// </summary>
    public static void PlaySound(VoiceSounds inCategory, Vector3 inLocation, float inVol)
    {
        thisPath = "";

        switch (inCategory)
        {
            case VoiceSounds.Attack:
                thisPath += "/Characters/Human/Attack";
                break;
            case VoiceSounds.AttackBig:
                thisPath += "/Characters/Human/Big Attack";
                break;
            case VoiceSounds.Grunt:
                thisPath += "/Characters/Human/Grunt";
                break;
            case VoiceSounds.Death:
                thisPath += "/Characters/Human/Big Death";
                break;
            case VoiceSounds.Pain:
                thisPath += "/Characters/Human/Pain";
                break;
            case VoiceSounds.Attack_Zed:
                thisPath += "/Characters/Zombie/zAttack";
                break;
            case VoiceSounds.AttackBig_Zed:
                thisPath += "/Characters/Zombie/zAttack";
                break;
            case VoiceSounds.Grunt_Zed:
                thisPath += "/Characters/Zombie/zBreathOut";
                break;
            case VoiceSounds.Death_Zed:
                thisPath += "/Characters/Zombie/zDeath";
                break;
            case VoiceSounds.Pain_Zed:
                thisPath += "/Characters/Zombie/zPain";
                break;
        }
        CreateFMODEvent_Sound(thisPath, inLocation, inVol);
    }
    #endregion

    #region Buttons and Menu Stuff
    /// <summary>
    /// NONE is set to 999 so it can never collide with the sequential values 0 to 19 of the other
    /// members; it has no case, so playing it produces nothing.
    /// </summary>
    public enum ButtonSounds
    {
        Main, Icon, Equip, Drop, BuySell, Learn, Close, Restart, Exit, StageEnd, Main2, Main4,
        Squad1,Squad2,Squad3,SquadError,
        NotifyOpen,NotifyClose,
        ObjectiveComplete, ObjectiveFail,


        NONE = 999
    }

    /// <summary>
    /// No position is taken; the menu check skips the scene-timing gate, so these play during loads
    /// and in the first moments of a scene.
    /// </summary>
    public static void PlaySound(ButtonSounds inCategory, float inVol)
    {
        thisPath = "";

        switch (inCategory)
        {
            case ButtonSounds.Main:
                thisPath += "/Menu Sounds/Blip 1";
                break;

            case ButtonSounds.Main2:
                thisPath += "/Menu Sounds/Blip 2";
                break;

            case ButtonSounds.Main4:
                thisPath += "/Menu Sounds/Blip 4";
                break;

            case ButtonSounds.Icon:
                thisPath += "/MechanicalFoley/Mags/MagClatter";
                break;

            case ButtonSounds.Equip:
                thisPath += "/MechanicalFoley/Gun Handling/Gun Handling-5";
                break;

            case ButtonSounds.Drop:
                thisPath += "/MechanicalFoley/Gun Dropping/GunDropLight";
                break;

            case ButtonSounds.BuySell:
                thisPath += "/Menu Sounds/CoinsShort";
                break;

            case ButtonSounds.Learn:
                thisPath += "/Menu Sounds/SkillUnlockAlt";
                break;

            case ButtonSounds.Close:
                thisPath += "/Menu Sounds/MenuThump";
                break;

            case ButtonSounds.Restart:
                thisPath += "/Menu Sounds/Accept";
                break;

            case ButtonSounds.Exit:
                thisPath += "/Menu Sounds/Sweep";
                break;

            case ButtonSounds.StageEnd:
                thisPath += "/Menu Sounds/GraphicsWipeOut";
                break;
            case ButtonSounds.Squad1:
                thisPath += "/Menu Sounds/Blips For Squad/Blip 1";
                break;
            case ButtonSounds.Squad2:
                thisPath += "/Menu Sounds/Blips For Squad/Blip 2";
                break;
            case ButtonSounds.Squad3:
                thisPath += "/Menu Sounds/Blips For Squad/Blip 3";
                break;
            case ButtonSounds.SquadError:
                thisPath += "/Menu Sounds/Blips For Squad/Error";
                break;
            case ButtonSounds.NotifyOpen:
                thisPath += "/Menu Sounds/Notification Blips/MessageNoticeOpen";
                break;
            case ButtonSounds.NotifyClose:
                thisPath += "/Menu Sounds/Notification Blips/MessageNoticeClose";
                break;
            case ButtonSounds.ObjectiveComplete:
                thisPath += "/Menu Sounds/Mission And Objectives/Objective Complete";
                break;
            case ButtonSounds.ObjectiveFail:
                thisPath += "/Menu Sounds/Mission And Objectives/Objective Failure";
                break;
        }

        CreateFMODEvent_Sound(thisPath, inVol);
    }
    #endregion

    #region Misc Voices

    /// <summary>
    /// Same human paths as the matching VoiceSounds values, offered as a separate enum with a
    /// default volume of 1.
    /// </summary>
    public enum ComatVoiceSounds
    {
        Attack,
        BigAttack,
        BigDeath,
        Grunt,
        Pain,
    }

    public static void PlaySound(ComatVoiceSounds inCategory, Vector3 inLocation, float inVol = 1f)
    {
        thisPath = "";

        switch (inCategory)
        {
            case ComatVoiceSounds.Attack:
                thisPath += "/Characters/Human/Attack";
                break;
            case ComatVoiceSounds.BigAttack:
                thisPath += "/Characters/Human/Big Attack";
                break;
            case ComatVoiceSounds.BigDeath:
                thisPath += "/Characters/Human/Big Death";
                break;
            case ComatVoiceSounds.Grunt:
                thisPath += "/Characters/Human/Grunt";
                break;
            case ComatVoiceSounds.Pain:
                thisPath += "/Characters/Human/Pain";
                break;
        }

        CreateFMODEvent_Sound(thisPath, inLocation, inVol);
    }
    #endregion

    #endregion

    #region Sound Playing
    //Ambient
    public static void PlayAmbient(string inPath, float inVol)
    {
        // Ambient sounds are gated by the ambient track's enabled flag as well as SFX_On, and are
        // scaled by the loop volumes instead of the SFX ones.
        CreateFMODEvent_Ambient(inPath, inVol);
    }
    //Menu
    public static void PlaySound_Menu(string inPath, float inVol)
    {
        // Takes the same route as the non-positional PlaySound below.
        CreateFMODEvent_Sound(inPath, inVol);
    }
    //Non-Positional SFX
    public static void PlaySound(string inPath, float inVol = 1f)
    {
        CreateFMODEvent_Sound(inPath, inVol);
    }
    public static void PlaySound(string inPath, Vector3 inLocation, float inVol = 1f)
    {
        CreateFMODEvent_Sound(inPath, inLocation, inVol);
    }
    //For objects
    public static void PlaySound(string inPath, GameObject inSource, float inVol)
    {
        // Attaches an emitter to inSource, so the sound is tied to that object instead of a fixed
        // point.
        CreateFMODEvent_Sound(inPath, inSource, inVol);
    }
    public static void PlaySound(string inPath, Vector3 inLocation, float inVol, Room_Main inRoom)
    {
        // Without a game camera the room filter is skipped; otherwise only sounds from the room
        // the camera currently shows are played.
        if (!Cam_Main.gameCam || Cam_Main.currentRoom == inRoom)
        {
            CreateFMODEvent_Sound(inPath, inLocation, inVol);
        }
    }
    public static void PlaySound(string inPath, World_Object inSource, float inVol = 1f)
    {
        // inSource is dereferenced on both branches, since its gameObject is read whenever the
        // filter passes.
        if (!Cam_Main.gameCam || Cam_Main.currentRoom == inSource.myRoom)
        {
            CreateFMODEvent_Sound(inPath, inSource.gameObject, inVol);
        }
    }

    static FMOD.Studio.EventInstance zoom;
    static FMOD.Studio.ParameterInstance pitch;

    /// <summary>
    /// Hard-stops whatever the caller's handle still points at, then writes the new instance back
    /// through ref. If the gates reject the new sound, the handle becomes the default invalid
    /// instance, so the next call skips the stop.
    /// </summary>
    public static void PlaySound_ReplacePrevious(ref FMOD.Studio.EventInstance inInstance, string inPath, float inVol)
    {
        if (inInstance.isValid())
        {
            inInstance.HardStop_Belvelia();
        }
        inInstance = CreateFMODEvent_Sound(inPath, inVol);
    }
    /// <summary>
    /// Positional form of the method above, with the same ref handoff and the extra scene-timing
    /// gate.
    /// </summary>
    public static void PlaySound_ReplacePrevious(ref FMOD.Studio.EventInstance inInstance, string inPath, Vector3 inLocation, float inVol)
    {
        if (inInstance.isValid())
        {
            inInstance.HardStop_Belvelia();
        }
        inInstance = CreateFMODEvent_Sound(inPath, inLocation, inVol);
    }
    #endregion
    #region SFX
    private static bool SoundValidCheck(string inPath)
    {
        // Full gate for positional and object sounds: the SFX toggle, a usable path and the scene
        // conditions, evaluated left to right and stopping at the first failure.
        return SFX_On && AudioValidCheck_Path(inPath) && AudioValidCheck_Conditions();
    }
    private static bool SoundValidCheck_Menu(string inPath)
    {
        // Menu and flat sounds skip the scene-condition part of the gate.
        return SFX_On && AudioValidCheck_Path(inPath);
    }
    private static bool AmbientValidCheck(string inPath)
    {
        // Passes only while SFX are on and the ambient loop track is enabled.
        return SFX_On && Music_Manager.track_Ambient.amEnabled;
    }

    private static bool AudioValidCheck_Path(string inPath)
    {
        // Rejects both the empty string and null, which keeps FixForEventPath from ever being
        // reached with a null path on these routes.
        return inPath != "" && inPath != null;
    }
    private static bool AudioValidCheck_Conditions()
    {
        // Blocks sounds until timeInSceneReal reaches 5 and for as long as a new scene is loading.
        return (Game_Manager.timeInSceneReal >= 5 && !Game_Manager.AmLoadingNewScene);
    }
    static FMOD.Studio.EventInstance CreateFMODEvent_Sound(string inPath, Vector3 inLoc, float inVol)
    {
        // The default EventInstance is an invalid handle; callers that keep it see isValid()
        // return false.
        if (!SoundValidCheck(inPath) || Game_Manager.currentManager.disableSounds == Game_Manager.DisableSounds.All) return default(FMOD.Studio.EventInstance);
        // Without a game camera the requested point is discarded, the sound is placed at the
        // receiver position and CamMod is set to 1.
        if (!Cam_Main.gameCam)
        {
            inLoc = BelveliaAudio.FMODSoundReceiver;
            BelveliaAudio.CamMod = 1;
        }

        // Final level is inVol times VolumeMult_SFX; for example inVol 0.5 with default settings
        // plays at 1.0.
        return FMODUnity.RuntimeManager.PlayOneShot(FixForEventPath(inPath), inVol * VolumeMult_SFX, BelveliaAudio.to3DAttributes_Belvelia(inLoc));
    }

    static FMOD.Studio.EventInstance CreateFMODEvent_Sound(string inPath, float inVol)
    {
        if (!SoundValidCheck_Menu(inPath)) return default(FMOD.Studio.EventInstance);

        // Not placed in the world; PlayOneShot puts it at the receiver position.
        return PlayOneShot(inPath, inVol * VolumeMult_SFX);
    }

    static FMOD.Studio.EventInstance CreateFMODEvent_Ambient(string inPath, float inVol)
    {
        if (!AmbientValidCheck(inPath)) return default(FMOD.Studio.EventInstance);

        // Ambient level chains three factors; for example inVol 1 with a loopVolume of 0.5 plays
        // at 0.5 times VolumeMult_Loops.
        return PlayOneShot(inPath, inVol * Music_Manager.track_Ambient.loopVolume * Music_Manager.VolumeMult_Loops);
    }
    static FMOD.Studio.EventInstance PlayOneShot(string inPath, float inFinalVol)
    {
        // Places every flat sound at BelveliaAudio.FMODSoundReceiver, so only the sound receiver's
        // position matters for how it is heard.
        return FMODUnity.RuntimeManager.PlayOneShot(FixForEventPath(inPath), inFinalVol, BelveliaAudio.to3DAttributes_Belvelia(BelveliaAudio.FMODSoundReceiver));
    }
    /// <summary>
    /// Returns the new emitter, or null when the same gates used for positional sounds reject it.
    /// </summary>
    static FMODUnity.StudioEventEmitter_Belvelia CreateFMODEvent_Sound(string inPath, GameObject inObj, float inVol)
    {
        if (!SoundValidCheck(inPath) || Game_Manager.currentManager.disableSounds == Game_Manager.DisableSounds.All)  return null;


        // Each call adds a new component, so several sounds on one object each get their own
        // emitter.
        FMODUnity.StudioEventEmitter_Belvelia newSound = inObj.AddComponent<FMODUnity.StudioEventEmitter_Belvelia>();

        newSound.Event = FixForEventPath(inPath);
        // Automatic triggering is turned off so that nothing starts until every field below is set
        // and Play is called explicitly.
        newSound.PlayEvent = FMODUnity.EmitterGameEvent.None;
        newSound.DestroyOnDisable = true;
        newSound.DisableOnStopped = true;
        newSound.mySoundType = BelveliaAudio.AudioTypes.SFX;
        // inVol is stored as given; this method applies none of the static SFX multipliers itself.
        newSound.volumeMult = inVol;
        newSound.RestartSoundOnDisable = false;
        newSound.Play();


        return newSound;
    }

    public static string FixForEventPath(string inPath)
    {
        // Adds the "event:" prefix only when it is missing: "/Combat/Falls/Fall" becomes
        // "event:/Combat/Falls/Fall", and a path that already starts with "event:" is returned
        // unchanged. Strings shorter than six characters always get the prefix.
        return (inPath.Length >= 6 && inPath.Substring(0, 6) == "event:" ? "" : "event:") + inPath;
    }
    #endregion
    #region Emitters

    #region Room Pausing
    public static void PauseEmitters(bool inPause, bool inFade)
    {
        // Returns early when there is no game camera or no current room to control.
        if (!Cam_Main.gameCam || !Cam_Main.currentRoom) return;

        // inFade is passed through, so the room decides whether the switch is instant or faded.
        if (inPause)
        {
            Cam_Main.currentRoom.SetRoomEmitterVolume_Off(inFade);
        }
        else
        {
            Cam_Main.currentRoom.SetRoomEmitterVolume_On(inFade);
        }
    }
    public static void FadeOutEmitters()
    {
        // Fades the current room's emitters out, the same call PauseEmitters makes for a faded
        // pause.
        Cam_Main.currentRoom.SetRoomEmitterVolume_Off(true);
    }
    #endregion

    #endregion

    /// <summary>
    /// Returns null without creating anything when SFX are off; otherwise each event gets its own
    /// new GameObject.
    /// </summary>
    static T PlaySoundEvent<T>(bool inCrossScenePersistent) where T : SubClass.AudioEvent
    {
        if (!Audio_Manager.SFX_On)
        {
            return null;
        }
        T newSoundEvent = new GameObject().AddComponent<T>();
        // Init receives the persistence flag before the event is registered in allEvents.
        newSoundEvent.Init(inCrossScenePersistent);
        allEvents.Add(newSoundEvent);

        return newSoundEvent;
    }
    public static SubClass.AudioEvent PlaySoundEvent(SoundEvents inEvent)
    {
        switch (inEvent)
        {
            case SoundEvents.Helicopter:
                // The helicopter event is spawned with cross-scene persistence set to true.
                PlaySoundEvent<SubClass.AudioEvent_Helicopter>(true);
                break;
        }

        return null;
    }
}
