/*
 * Holds the shared UI textures, styles, prefab tables and audio options, kept alive across scene
 * loads as a single instance reached through the static global. Awake removes duplicates, loads
 * the audio and language options from PlayerPrefs, and applies the volume. SaveOptions writes
 * those options back. Each frame the object moves to the main camera, draws a loading overlay and
 * a match-accept button when needed, and filters the audio passing through it.
 */
using UnityEngine;
using System;

[Serializable]
public class Global : MonoBehaviour
{
    /// <summary>
    /// Marks the instance that survived Awake, and duplicates are tested against this flag.
    /// </summary>
    public bool first;
    public bool loading;

    public Texture menuBg;

    public Texture leftArrowMenu;
    public Texture rightArrowMenu;
    public Texture leftArrowMenuPressed;
    public Texture rightArrowMenuPressed;
    public Texture leftArrow;
    public Texture rightArrow;
    public Texture jumpArrow;
    public Texture overturnControl;
    public Texture leftArrowPressed;
    public Texture rightArrowPressed;
    public Texture jumpArrowPressed;
    public Texture overturnControlPressed;

    public Texture continueButton;
    public Texture retryButton;
    public Texture exitButton;
    public Texture continueButtonPressed;
    public Texture retryButtonPressed;
    public Texture exitButtonPressed;

    public Texture scoreBoardWindow;
    public Texture likeButton;
    public Texture likeButtonLiked;

    public Texture timerBar;

    public GUIStyle timerStyle;

    public GUIStyle blackScoreStyle;
    public GUIStyle whiteScoreStyle;
    public GUIStyle whiteScoreStyleLeft;
    public GUIStyle whiteScoreStyleRight;
    public GUIStyle gtScoreStyle;
    public GUIStyle loadingStyle;
    public GUIStyle recordScoreStyle;

    public Texture pauseMenu;
    public Texture pauseBar;
    public Texture pauseButton;
    public Texture pauseButtonPressed;
    public Texture pauseOpacity;

    public Texture backButton;
    public Texture backButtonPressed;
    public Texture okButton;
    public Texture okButtonPressed;
    public Texture matchButton;
    public Texture matchButtonPressed;
    public Texture black;
    public Texture searchButton;
    public Texture searchButtonPressed;
    
    public SystemLanguage language = SystemLanguage.English;
    public AudioClip menuClick;
    public float musicVolume = 10;
    public float sfxVolume = 10;
    public bool audioOn = true;


    public Texture upButton;
    public Texture downButton;

    public Texture upButtonPressed;
    public Texture downButtonPressed;

    public Material levelFg;

    public GameObject[ ] fgFx;

    public SystemLanguage[ ] langs = new SystemLanguage[ ] { SystemLanguage.English, SystemLanguage.Italian };


    public string[ ] prefabTypeName;
    public GameObject[ ] prefabTypeObject;
    public Texture[ ] prefabTypeIcons;

    public Material whiteMat;
    public Material redMat;
    public Material blueMat;
    public Texture dottedLine;

    [NonSerialized]
    public static Global global;

    public float gain = 1.0f;
    /// <summary>
    /// Weight of the noise mixed into the audio in OnAudioFilterRead. At 0 the mixing is skipped.
    /// </summary>
    public float endnessFactor = 0;

    /// <summary>
    /// Made in the constructor to supply noise in OnAudioFilterRead, which Unity runs on the audio
    /// thread, where UnityEngine.Random cannot be used.
    /// </summary>
    private System.Random rnd;

    public Global ()
    {
        rnd = new System.Random();
    }

    public virtual void Awake ()
    {
        GameObject[ ] objs = GameObject.FindGameObjectsWithTag("Global");
        // When another Global already exists, every tagged object whose Global has first unset is
        // destroyed, and a newly loaded copy has first unset. Only the lone instance sets first
        // and the static global.
        if (objs.Length > 1) {
            for (int i = 0; i < objs.Length; i++) {
                if (!((Global) objs[i].GetComponent(typeof(Global))).first) {
                    Destroy(objs[ i ]);
                }
            }
        } else {
            first = true;
            global = this;
        }
        // This runs even on the branch that has just destroyed this object.
        DontDestroyOnLoad(transform.gameObject);
	
        //applico le impostazioni salvate
        musicVolume = 10;
        sfxVolume = 10;
        // Audio defaults to on when no option has been saved.
        if (PlayerPrefs.GetInt("audioOn", 1) == 1) {
            audioOn = true;
        } else {
            audioOn = false;
        }
        // global must already be set at this point, because Language.Init caches Global.global on
        // its first call. A saved or system language missing from the localization file falls back
        // to English.
        language = (SystemLanguage) PlayerPrefs.GetInt("language", (int) Application.systemLanguage);
        if (!Language.languagePresent(language.ToString())) {
            language = SystemLanguage.English;
        }
        ApplyVolume();
    }

    [NonSerialized]
    public static string serverUrl = "http://www.studio.example/InsideOut/";

    /// <summary>
    /// Reapplied after each scene load, since a new scene can bring its own audio listeners.
    /// </summary>
    public virtual void OnLevelWasLoaded (  int  level )
    {
        ApplyVolume();
    }
	
    public virtual void Update ()
    {
        //tengo sempre l'oggetto davanti
        transform.position = Camera.main.transform.position;
    }

    /// <summary>
    /// Only audioOn and the language are stored. The volumes are set back to 10 in each Awake.
    /// </summary>
    public virtual void SaveOptions ()
    {
        if (audioOn) {
            PlayerPrefs.SetInt("audioOn", 1);
        } else {
            PlayerPrefs.SetInt("audioOn", 0);
        }
        PlayerPrefs.SetInt("language", (int) language);
        PlayerPrefs.Save();
    }

    //setta il volume musica e audio
    public virtual void ApplyVolume ()
    {
        // AudioListener.volume is a single static value, so every pass of the loop writes the same
        // 1 or 0, and with no listeners it is not changed.
        AudioListener[ ] listeners = (AudioListener[ ]) GameObject.FindObjectsOfType(typeof(AudioListener));
        for (int i = 0; i < listeners.Length; i++) {
            if (audioOn)
                AudioListener.volume = 1f;
            else
                AudioListener.volume = 0f;
        }
    }

    bool MultitouchButtonUp ( Rect rect, Texture texture, Texture texturePressed )
    {
        return MyUtils.MultitouchButtonUp( rect, texture, texturePressed );
    }

    public virtual void OnGUI ()
    {
        MyUtils.Resize();

        // A 50 by 50 button at the bottom centre of the screen. The flag is cleared before the
        // inbox is opened.
        if (MyGPG.matchWaiting && MultitouchButtonUp( new Rect (MyUtils.w /2 -25, MyUtils.h - 50, 50, 50), matchButton, matchButtonPressed))
        {
            MyGPG.matchWaiting = false;
            GooglePlayGames.PlayGamesPlatform.Instance.TurnBased.AcceptFromInbox(MyGPG.OnMatchStarted);
        }

        if (loading)
        {
            GUI.DrawTexture(new Rect(0, 0, MyUtils.w, MyUtils.h), black);
            GUI.Label(new Rect(0, 0, MyUtils.w, MyUtils.h), "LOADING...", loadingStyle);
        }

    }

    public virtual float RR()
    {
        return UnityEngine.Random.Range(-1f, 1f);
    }
    
    /// <summary>
    /// Mixes each sample with uniform noise in -1 to 1, using endnessFactor to the sixth power as
    /// weight. At 0.5 the weight is 0.015625, so the signal keeps about 98.4%, while at 1 only
    /// noise remains. Gain then scales every sample.
    /// </summary>
    public virtual void OnAudioFilterRead (float[ ] data, int channels)
    {
        if (endnessFactor > 0) {
            for (int i = 0; i < data.Length; i++)
            {
                // this algo should operate on data in the -1.0 to +1.0 range for each sample.
                data[ i ] = (float) (data[ i ] * (1 - Mathf.Pow(endnessFactor, 6)) + (rnd.NextDouble() * 2 - 1) * Mathf.Pow(endnessFactor, 6));
            }
        }
        for (int j = 0; j < data.Length; j++)
        {
            data[ j ] = data[ j ] * gain;
        }
    }


}
