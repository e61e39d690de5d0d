/*
 * Plays background music and game sound effects through one persistent instance that other code
 * reaches through static methods, most of which return early until Awake has stored that instance
 * in ins. Music runs as a coroutine that cycles through listMusic. The looping machine-gun, tesla
 * and spray sounds are driven by counters: Start/Stop calls adjust them, and Update and the Check
 * methods turn them into play or stop. One-shot rocket, plasma, explosion and ice sounds rotate
 * through pools of sources. The music and effect on/off flags live in US.ins and are saved each
 * time they change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SoundMngr : MonoBehaviour 
{
    /// <summary>
    /// Single persistent instance; the static methods reach all per-instance state through it, so
    /// fields are read as ins.x even inside instance methods.
    /// </summary>
    [HideInInspector]
    public static SoundMngr ins = null;

    /// <summary>
    /// Background tracks that PlayMusic plays one after another in index order, wrapping from the
    /// last track back to the first.
    /// </summary>
    public AudioSource[] listMusic;
    public AudioSource audioMachGun;
    /// <summary>
    /// Number of callers holding the machine-gun loop on: each StartMachineGun adds one, each
    /// StopMachineGun removes one, and the loop sounds while the count is above zero. The tesla and
    /// spray counters below follow the same scheme.
    /// </summary>
    private int iMachGunCount = 0;
    public AudioSource audioTesla;
    private int iTeslaCount = 0;
    public AudioSource audioSpray;
    private int iSprayCount = 0;

    public AudioSource[] listRocket;
    /// <summary>
    /// Slot last used in listRocket; each PlayRocket advances it before playing, so with three
    /// sources and a starting value of 0 the order is 1, 2, 0, 1. The plasma, explosion and ice
    /// indices below work the same way.
    /// </summary>
    private int    iLastRocket = 0;
    public AudioSource[] listPlasma;
    private int    iLastPlasma = 0;
    public AudioSource[] listExplosion;
    private int    iLastExplosion = 0;
    public AudioSource[] listIce;
    private int    iLastIce = 0;

    /// <summary>
    /// Index of the active music track. StartMusic lowers it by one and PlayMusic raises it again
    /// before playing, so it is -1 only in between.
    /// </summary>
    [HideInInspector]
    public int iTrackNo;

    /// <summary>
    /// Shared music volume levels; Start applies fVolumeMenu to the first track it plays.
    /// </summary>
    public static float fVolumeMenu = 0.8f, fVolumeGame = 0.4f;

    //---
    void Awake()
    {
        // A second manager removes itself at once, so only the first instance survives and
        // persists across scene loads.
        if (ins!=null) 
        {
            DestroyImmediate (gameObject);
            return;
        }
        ins = this;
        DontDestroyOnLoad (transform.gameObject);
    }

    //---
    public void Start()
    {
        // All tracks start disabled; PlayMusic enables only the one it is about to play.
        for(int i=0;i<listMusic.Length;i++)
        {
            ins.listMusic[i].enabled = false;
        }
        ins.iTrackNo = 0;

        if (US.ins.bMusic && listMusic != null && listMusic.Length > 0) 
        {
            // StartCoroutine runs PlayMusic up to its first yield immediately, so by the next line
            // iTrackNo is back at 0 and SetMusicVolume addresses an existing track.
            StartMusic();
            SetMusicVolume(fVolumeMenu);
        }
    }

    //---
    public static void StartGame()
    {
        // Counters go to zero so that Start calls left over from an earlier round cannot keep a
        // loop running.
        if (ins == null) return;

        ins.iMachGunCount = 0;
        ins.audioMachGun.Stop();

        ins.iTeslaCount = 0;
        ins.audioTesla.Stop();

        ins.iSprayCount = 0;
        ins.audioSpray.Stop();
    }

    //---
    public void Update()
    {
        if (Level.ins == null) return;

        // Looping weapon sounds are silenced while paused, outside play or with effects off; the
        // counters are kept, so sound resumes when play or effects resume.
        if (Level.ins.bPaused || Level.ins.levelState != Level.LevelStates.Game || !US.ins.bSoundEffect) 
        {
            audioMachGun.Stop ();
            audioTesla.Stop ();
            audioSpray.Stop ();
        }
        else
        {
            //CHECK MACHINE GUN
            ins.CheckMachineGunPlay();
            ins.CheckTeslaPlay();
            ins.CheckSprayPlay();
        }
    }

    //---
    IEnumerator PlayMusic()
    {
        bool bChangeMusic = true;

        // While the current track plays, each pass waits 3 s twice, so a finished track is noticed
        // within about 6 s; a stopped track is disabled and the index advances.
        while (true)
        {
            // A negative index means no track has started yet, so the first pass goes straight to
            // choosing one.
            if (ins.iTrackNo>=0)
            {
                if (ins.listMusic[ins.iTrackNo].isPlaying)
                {
                    bChangeMusic = false;
                    yield return new WaitForSeconds(3f);
                }
                else 
                {
                    bChangeMusic = true;
                    ins.listMusic[ins.iTrackNo].Stop ();
                    ins.listMusic[ins.iTrackNo].enabled = false;
                }
            }
            if (bChangeMusic) 
            {
                // Example with three tracks: index 2 advances to 3, which is past the end, so
                // track 0 plays next.
                ins.iTrackNo++;
                if (ins.iTrackNo > ins.listMusic.Length - 1) 
                {
                    ins.iTrackNo = 0;
                }
                ins.listMusic [ins.iTrackNo].enabled = true;
                ins.listMusic[ins.iTrackNo].Play ();
                bChangeMusic = false;
            }
            yield return new WaitForSeconds(3f);
        }
    }

    //---
    public static void StartMusic()
    {
        if (ins == null) return;

        US.ins.bMusic = true;
        US.ins.SaveSettings ();

        // Stepping back one lets PlayMusic step forward onto the same index, so a track stopped by
        // StopMusic restarts from its beginning rather than being skipped.
        ins.iTrackNo--;
        ins.StartCoroutine("PlayMusic");
    }

    //---
    public static void StopMusic()
    {
        if (ins == null) return;

        US.ins.bMusic = false;
        US.ins.SaveSettings ();

        // The string form here matches the string form used to start the coroutine in StartMusic.
        ins.StopCoroutine("PlayMusic");
        if (ins.iTrackNo >= 0) 
		{
            ins.listMusic[ins.iTrackNo].Stop ();
            ins.listMusic[ins.iTrackNo].enabled = false;

        }
    }

    //---
    public static void SetMusicVolume(float fVolume)
    {
        if (ins == null) return;

		ins.listMusic [ins.iTrackNo].volume = fVolume;
    }

    //---
    public static void StartSoundEffects()
    {
        // Only the saved flag changes; Update restarts any weapon loop whose counter is still
        // positive on its next frame during play.
        US.ins.bSoundEffect = true;
        US.ins.SaveSettings ();
    }

    //---
    public static void StopSoundEffects()
    {
        if (ins == null) return;

        // Update stops the weapon loops on its next frame while a level exists; their counters are
        // kept.
        US.ins.bSoundEffect = false;
        US.ins.SaveSettings ();
    }

    //---
    private void CheckMachineGunPlay()
    {
        // A count at or below zero, which extra Stop calls can produce, is clamped back to zero
        // and the loop stops; a positive count starts the loop unless it is already sounding.
        if (iMachGunCount<=0) 
        {
            iMachGunCount = 0;
            audioMachGun.Stop ();
            return;
        }
        else 
        {
            if (audioMachGun.isPlaying) return;

            audioMachGun.Play ();
        }
    }

    //---
    private void CheckTeslaPlay()
    {
        if (iTeslaCount <= 0) 
        {
            iTeslaCount = 0;
            audioTesla.Stop ();
            return;
        }
        else 
        {
            if (audioTesla.isPlaying) return;

            audioTesla.Play ();
        }
    }

    //---
    private void CheckSprayPlay()
    {
        if (iSprayCount <= 0) 
        {
            iSprayCount = 0;
            audioSpray.Stop ();
            return;
        }
        else 
        {
            if (audioSpray.isPlaying) return;

            audioSpray.Play ();
        }
    }

    //---
    public static void StartMachineGun()
    {
        if (ins == null) return;

        // The counter rises even with effects off, so the loop can start later when effects are
        // switched back on.
        ins.iMachGunCount++;
        if (!US.ins.bSoundEffect) return;

        if (ins.audioMachGun.isPlaying) return;

        ins.CheckMachineGunPlay();
    }

    //---
    public static void StopMachineGun()
    {
        if (ins == null) return;

        // Example: two guns start (count 2), one stops (count 1) and the loop keeps playing; when
        // the second stops the count reaches 0 and the loop stops.
        ins.iMachGunCount--;
        ins.CheckMachineGunPlay();
    }

    //---
    public static void StartTesla()
    {
        if (ins == null) return;

        ins.iTeslaCount++;
        if (!US.ins.bSoundEffect) return;

        if (ins.audioTesla.isPlaying) return;

        ins.CheckTeslaPlay();
    }

    //---
    public static void StopTesla()
    {
        if (ins == null) return;

        ins.iTeslaCount--;
        ins.CheckTeslaPlay();
    }


    //---
    public static void StartSpray()
    {
        if (ins == null) return;

        ins.iSprayCount++;
        if (!US.ins.bSoundEffect) return;

        if (ins.audioSpray.isPlaying) return;

        ins.CheckSprayPlay();
    }

    //---
    public static void StopSpray()
    {
        if (ins == null) return;

        ins.iSprayCount--;
        ins.CheckSprayPlay();
    }

    //---
    public static AudioSource PlayRocket()
    {
        if (ins == null) return null;

        if (!US.ins.bSoundEffect) return null;
        // Round robin through the pool; if the chosen source is still playing, the request is
        // dropped and null returned instead of cutting that sound off. Otherwise the source that
        // began playing is returned.
        ins.iLastRocket++;
        if (ins.iLastRocket > ins.listRocket.Length - 1) ins.iLastRocket = 0;
        if (ins.listRocket[ins.iLastRocket].isPlaying) return null;

        ins.listRocket[ins.iLastRocket].Play();
        return ins.listRocket[ins.iLastRocket];
    }

    //---
    public static AudioSource PlayPlasma()
    {
        if (ins == null) return null;

        if (!US.ins.bSoundEffect) return null;
        ins.iLastPlasma++;
        if (ins.iLastPlasma > ins.listPlasma.Length - 1) ins.iLastPlasma = 0;
        if (ins.listPlasma[ins.iLastPlasma].isPlaying) return null;

        ins.listPlasma[ins.iLastPlasma].Play();
        return ins.listPlasma[ins.iLastPlasma];
    }

    //---
    public static void PlayExplosion()
    {
        if (ins == null) return;

        if (!US.ins.bSoundEffect) return;
        // Same rotation and skip rule as PlayRocket, without returning the source.
        ins.iLastExplosion++;
        if (ins.iLastExplosion > ins.listExplosion.Length - 1) ins.iLastExplosion = 0;
        if (ins.listExplosion[ins.iLastExplosion].isPlaying) return;

        ins.listExplosion[ins.iLastExplosion].Play();
    }

    //---
    public static void PlayIce()
    {
        if (ins == null) return;
        if (!US.ins.bSoundEffect) return;
        ins.iLastIce++;
        if (ins.iLastIce > ins.listIce.Length - 1) ins.iLastIce = 0;
        if (ins.listIce[ins.iLastIce].isPlaying) return;

        ins.listIce[ins.iLastIce].Play();
    }

}
