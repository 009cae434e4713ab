/*
 * Plays every sound of the game from one object reached through the static I: two looping music
 * sources that crossfade, a looping crowd ambience, one cheer source, one fanfare source and a
 * round-robin pool of twelve effect sources, all created in Awake as 2D sources. Callers pass only
 * clips and levels. Update eases the music, ambience and cheer volumes each frame on unscaled
 * time, so fades keep running when time is scaled to zero. Effect, cheer, ambience and fanfare
 * levels follow GameSettings.sfxVolume, music follows GameSettings.musicVolume, and the master
 * level goes to AudioListener.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Şan ve Şeref anonsçu tarzı: müzik piston gibi geçer (fanfar arası bir dalgalanır), seyirci motoru canlı tutar,
/// vuruş/bıçak/kalkan sesleri dar bir dağıtımda çalınır — hep aynı sesi duymayasın diye.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recent instance to wake; callers check it for null before use.
    /// </summary>
    public static AudioManager I;

    [Header("Muzik")] public AudioClip menuMusic;
    public AudioClip battleMusic, bossMusic, shopMusic;
    [Header("Seyirci")] public AudioClip crowdAmbience;
    public AudioClip crowdCheerBig, crowdCheerSmall, crowdRhythm;
    [Header("Fanfar")] public AudioClip victory, defeat, bossIntro, bossVictory, rankUp;
    [Header("Efektler")] public AudioClip uiClick, uiHover, uiToggle;
    public AudioClip charge, whoosh, whooshBig, hypeReady, stun, gong, arrowHit, bleed, buy;
    public AudioClip[] hitFlesh, hitMetal, hitHeavy, block;
    public AudioClip[] step, fall, thump, slice, coin, equip;

    const float MusicBase = 0.8f, AmbienceBase = 0.32f;

    /// <summary>
    /// active points at whichever of musicA or musicB holds the current track; the other one is the
    /// next crossfade target.
    /// </summary>
    AudioSource musicA, musicB, active, ambience, cheer, stinger;
    AudioSource[] pool;
    int poolIndex;
    float ambienceTarget;
    float lastHover;
    float duck = 1f;     // fanfar çalarken müzik kısılır
    /// <summary>
    /// Unscaled time at which the cheer starts fading; -1 means no fade is pending.
    /// </summary>
    float cheerFadeAt = -1f;
    Coroutine crossfade;

    void Awake()
    {
        I = this;
        musicA = NewSource(true); musicB = NewSource(true); active = musicA;
        ambience = NewSource(true);
        cheer = NewSource(false);
        stinger = NewSource(false);
        pool = new AudioSource[12];
        for (int i = 0; i < pool.Length; i++) pool[i] = NewSource(false);
    }

    AudioSource NewSource(bool loop)
    {
        var s = gameObject.AddComponent<AudioSource>();
        s.playOnAwake = false; s.loop = loop; s.spatialBlend = 0f;   // tamamen 2D
        return s;
    }

    void Update()
    {
        // Fanfar çalarken müzik duck eder
        float duckTarget = stinger.isPlaying ? 0.25f : 1f;
        // duck moves at 1.5 per second, so dropping from 1 to 0.25 while a fanfare plays takes 0.5
        // s, and it rises back at the same rate.
        duck = Mathf.MoveTowards(duck, duckTarget, Time.unscaledDeltaTime * 1.5f);
        active.volume = Mathf.MoveTowards(active.volume, MusicLevel(), Time.unscaledDeltaTime * 2f);
        ambience.volume = Mathf.MoveTowards(ambience.volume, ambienceTarget * SfxLevel(), Time.unscaledDeltaTime * 0.6f);
        // The loop stops only once the target is zero and the volume has drained, so
        // SetAmbience(0) fades a full 0.32 level out in about 0.53 s at 0.6 per second.
        if (ambience.volume <= 0.001f && ambienceTarget <= 0 && ambience.isPlaying) ambience.Stop();

        if (cheerFadeAt > 0 && Time.unscaledTime > cheerFadeAt)
        {
            // Fades at 0.8 per second, so a big cheer at 0.75 falls silent about 0.94 s after
            // cheerFadeAt.
            cheer.volume = Mathf.MoveTowards(cheer.volume, 0f, Time.unscaledDeltaTime * MusicBase);
            if (cheer.volume <= 0) { cheer.Stop(); cheerFadeAt = -1f; }
        }
    }

    float MusicLevel() => MusicBase * GameSettings.musicVolume * duck;
    static float SfxLevel() => GameSettings.sfxVolume;

    /// Sadece AudioListener seviyesi — sesin kendisine yabancı çarpan binmez.
    public void ApplyVolumes() => AudioListener.volume = GameSettings.masterVolume;

    // ---------------------------------------------------------------- Müzik

    public void PlayMusic(AudioClip clip, float fade = 1.2f)
    {
        // Asking again for the clip that is already playing does nothing, so repeated calls with
        // the same clip leave the music running.
        if (clip == null || (active.clip == clip && active.isPlaying)) return;
        // A crossfade still running is stopped first, so two never fight over the same sources.
        if (crossfade != null) StopCoroutine(crossfade);
        crossfade = StartCoroutine(Crossfade(clip, fade));
    }

    IEnumerator Crossfade(AudioClip clip, float fade)
    {
        // The new clip always goes to the idle source. active switches at once, so Update's easing
        // and later calls work on the incoming track.
        AudioSource from = active, to = active == musicA ? musicB : musicA;
        to.clip = clip; to.volume = 0; to.Play();
        active = to;
        float t = 0, startVol = from.volume;
        while (t < fade)
        {
            t += Time.unscaledDeltaTime;
            from.volume = Mathf.Lerp(startVol, 0f, t / fade);
            to.volume = Mathf.Lerp(0f, MusicLevel(), t / fade);
            yield return null;
        }
        // Only the outgoing source is stopped; its clip stays assigned.
        from.Stop();
    }

    public void SetAmbience(float level)
    {
        // Level 1 gives a target of 0.32 and level 0.5 gives 0.16; zero or a negative level clears
        // the target, and Update then fades and stops the loop.
        ambienceTarget = level <= 0f ? 0f : AmbienceBase * level;
        // The loop starts from volume 0 only when it is not already playing, so Update fades it
        // in; with no crowdAmbience clip nothing plays, but the target is still stored.
        if (ambienceTarget > 0 && !ambience.isPlaying && crowdAmbience)
        {
            ambience.clip = crowdAmbience;
            ambience.volume = 0;
            ambience.Play();
        }
    }

    // ----------------------------------------------------------- Seyirci

    public void Cheer(bool big, float seconds = 3f)
    {
        // The crowd is excited before the clip check, so it reacts even when no cheer clip is
        // assigned.
        CrowdBounce.Excite(big ? 0.85f : 0.45f);
        AudioClip clip = big ? crowdCheerBig : crowdCheerSmall;
        if (!clip) return;
        cheer.clip = clip;
        cheer.volume = (big ? 0.75f : 0.45f) * SfxLevel();
        // The start offset falls within the first 30% of the playable span: a 10 s clip with
        // seconds 3 gives Random.Range(0, 6) * 0.3, so 0 to 1.8 s. A clip shorter than seconds + 1
        // starts at 0.
        cheer.time = Random.Range(0f, Mathf.Max(0f, clip.length - seconds - 1f)) * 0.3f;
        cheer.Play();
        // Cheer and Chant share one source, so a new call cuts off the previous one and resets the
        // fade time.
        cheerFadeAt = Time.unscaledTime + seconds;
    }

    /// Ritim tutturan kalabalık: verilen süre boyunca çalar, sonra solar.
    public void Chant(float seconds = 5f)
    {
        CrowdBounce.Excite(1f);
        if (!crowdRhythm) return;
        cheer.clip = crowdRhythm;
        cheer.volume = 0.6f * SfxLevel();
        cheer.time = 0;
        cheer.Play();
        cheerFadeAt = Time.unscaledTime + seconds;
    }

    // ------------------------------------------------------------- Fanfar

    public void Stinger(AudioClip clip, float volume = 0.9f)
    {
        if (!clip) return;
        stinger.clip = clip;
        // The fanfare volume is set once at the start; Update ducks the music for as long as this
        // source is playing.
        stinger.volume = volume * SfxLevel();
        stinger.Play();
    }

    // ----------------------------------------------------------- Efekt

    public void Play(AudioClip clip, float volume = 1f, float pitchJitter = 0.06f, float pitch = 1f)
    {
        if (!clip) return;
        var src = pool[poolIndex];
        // Sources are reused in turn, so the thirteenth call lands on the same source as the
        // first.
        poolIndex = (poolIndex + 1) % pool.Length;
        // With the default jitter of 0.06, the pitch lands between 0.94 and 1.06 times the
        // requested pitch.
        src.pitch = pitch * (1f + Random.Range(-pitchJitter, pitchJitter));
        src.PlayOneShot(clip, volume * SfxLevel());
    }

    public void Play(AudioClip[] set, float volume = 1f, float pitchJitter = 0.08f, float pitch = 1f)
    {
        if (set == null || set.Length == 0) return;
        // Random.Range with integers excludes the upper bound, so any index from 0 to Length - 1
        // can be picked.
        Play(set[Random.Range(0, set.Length)], volume, pitchJitter, pitch);
    }

    public void Hover()
    {
        // Hover sounds closer than 0.05 s apart are dropped, so sweeping the pointer across a row
        // of buttons does not stack them.
        if (Time.unscaledTime - lastHover < 0.05f) return;
        lastHover = Time.unscaledTime;
        Play(uiHover, 0.35f, 0.02f);
    }

    public void Click() => Play(uiClick, 0.6f, 0.02f);
}
