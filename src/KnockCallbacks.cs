/*
 * Plays a character's knock intro with voice, body animation and mouth animation, then ends it on
 * its own or when the player taps. Enabling resets the exit tween and chooses a voice from the
 * current character, and one frame later the voice, body animation and mouth start together.
 * Update counts down the speech length, closes the mouth, waits one more second and then calls
 * EndNow; a touch that ends on screen calls EndNow early. The texture loaded by
 * LoadCharacterTexture is static and shared by every instance, and SetCharacter copies it onto the
 * knock material, so it has to be loaded before PlayAnim runs.
 */
using UnityEngine;
using System;
using System.Collections;

public class KnockCallbacks : MonoBehaviour
{
    [SerializeField] private AudioCue _knockSound;
    [SerializeField] private AudioCue _introSpeak;
    [SerializeField] private AudioCue _introSpeakHugoline;
    [SerializeField] private Material _knockMaterial;
    [SerializeField] TweenPosition m_ExitTween;
    [SerializeField] Animation _mouthAnimation;
    [SerializeField] bool _deathKnocker;
    private const float m_StartDelay = 0.5f;
    private Animation _animation;
    private float _speakLength;
    private float _waitLength;
    bool m_AnimActive;
    private bool _male = true;

    /// <summary>
    /// Shared by all instances and null until LoadCharacterTexture has run.
    /// </summary>
    static Texture2D m_CurrentCharacterTexture;

    public static Texture2D KnockCharacterTexture
    {
        get { return m_CurrentCharacterTexture; }
    }

    void Awake()
    {
        _animation = gameObject.GetComponent<Animation>();
    }

    void OnEnable()
    {
        PlayAnim();
    }

    void OnDisable()
    {
        // Sampling frame 0 before stopping puts the body and mouth back in their starting pose, so
        // the next enable does not begin mid-clip.
        _animation.clip.SampleAnimation(gameObject, 0);
        _mouthAnimation.clip.SampleAnimation(_mouthAnimation.gameObject, 0);
        _animation.Stop();
        _mouthAnimation.Stop();
    }

    public void PlayAnim()
    {
        SetCharacter(User.Instance.GetCharacterEnum());
        m_ExitTween.enabled = true;
        // The tween is enabled only long enough to reset it and then disabled again, so it sits at
        // its start and stays idle until EndNow plays it.
        m_ExitTween.ResetToBeginning();
        m_ExitTween.enabled = false;
        StartCoroutine( _DelayedStart() );
        m_AnimActive = true;
    }

    IEnumerator _DelayedStart()
    {
        // The voice and animations start one frame after PlayAnim, not in the same frame.
        yield return null;
        _PlayVoiceAudio();
        yield break;
    }

    void Update()
    {
        // Two timers run in sequence: the speech countdown, then a one-second pause, then EndNow.
        // For example, a 2.5 s voice closes the mouth at 2.5 s and ends the intro at about 3.5 s.
        if (_speakLength > 0)
        {
            _speakLength -= Time.deltaTime;
            if (_speakLength <= 0)
            {
                _speakLength = 0;
                _SetMouthQuiet();
                _waitLength = 1f;
            }
        }
        else if (_waitLength > 0)
        {
            _waitLength -= Time.deltaTime;
            if (_waitLength <= 0)
            {
                _waitLength = 0f;
                EndNow();
            }
        }

        // Taps count only while m_AnimActive is set, so taps after EndNow do not run it again.
        if (m_AnimActive && Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
        {
            EndNow();
        }
    }

    public void EndNow()
    {
        _animation.Stop();
        // This cancels a pending _DelayedStart, so a tap within the first frame keeps the voice
        // from starting after the intro has ended.
        StopAllCoroutines();
        m_AnimActive = false;
        _speakLength = 0;
        _waitLength = 0;
        _SetMouthQuiet();

        m_ExitTween.PlayForward();
        m_ExitTween.ResetToBeginning();

        // An ordinary knocker hands control to the player, while the death knocker fades to black,
        // hides the death panel and fades back.
        if (!_deathKnocker)
            PlayerController.Instance.StartPlayer();
        else
        {
            FullScreenFade.Instance.FadeInBlack(() =>
            {
                DeathPanel.Hide();
                FullScreenFade.Instance.FadeOutBlack(null, true);
            }, true);
        }
    }

    private void _PlayKnockAudio()
    {
        _knockSound.Play(false, false);
    }

    private void _PlayVoiceAudio()
    {
        AudioCue introSpeech = _male ? _introSpeak : _introSpeakHugoline;
        // The value returned by Play is used as the speech length in seconds. NaN falls back to 2
        // seconds, so the timers still reach EndNow.
        _speakLength = introSpeech.Play(false,false);
        _animation.Play();
        if (float.IsNaN(_speakLength))
        {
            _speakLength = 2;
            _SetMouthQuiet();
        }
        else
        {
            _SetMouthTalk();
        }
    }

    public void SetCharacter( CharacterEnum character )
    {
        string characterString = character.ToString();
        // The material gets whatever texture was last loaded, whatever character is passed in.
        _knockMaterial.mainTexture = m_CurrentCharacterTexture;
        switch( character )
        {
        // These three characters use the alternate voice and every other character uses
        // _introSpeak.
        case CharacterEnum.hugoline:
        case CharacterEnum.ninja:
        case CharacterEnum.aloha:
            _male = false;
            break;
        default:
            _male = true;
            break;
        }
    }

    void _SetMouthTalk()
    {
        _mouthAnimation.Play();
    }

    void _SetMouthQuiet()
    {
        _mouthAnimation.clip.SampleAnimation(_mouthAnimation.gameObject, 0);
        _mouthAnimation.Stop();
    }

    public static void LoadCharacterTexture(CharacterEnum lCharacter, Action lOnComplete)
    {
        Debug.Log("[JDPCTD] KnockCallbacks LoadCharacterTexture 1");

        string characterString = lCharacter.ToString();
        Debug.Log("[JDPCTD] KnockCallbacks LoadCharacterTexture 4");
        // The resource path is built from the enum name, so CharacterEnum.ninja loads
        // "Animations/Knock/Textures/ninja". lOnComplete runs at once, after the synchronous load.
        m_CurrentCharacterTexture = Resources.Load<Texture2D>("Animations/Knock/Textures/" + characterString);
        Debug.Log("[JDPCTD] KnockCallbacks LoadCharacterTexture 5");
        lOnComplete();
        Debug.Log("[JDPCTD] KnockCallbacks LoadCharacterTexture 6");
        Debug.Log("[JDPCTD] KnockCallbacks LoadCharacterTexture 7");
    }
}
