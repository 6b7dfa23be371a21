/*
 * Drives the camera's fog, ambient light, two scene lights and sky object from EnvironmentSetting
 * assets. BlendTo starts a timed cross-fade between m_Current and m_Next. OnPreRender advances
 * that fade by linear interpolation before this camera renders each frame. ForceSettings applies
 * one setting at once. UpdateSkybox picks which sky object is shown and how the camera clears. Two
 * static flags, switched through the toggles registered in Start, override the blended result
 * afterwards, so fog or lighting can be turned off without changing any setting.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnvironmentController : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance and scene shares one toggle state; OnPreRender and ForceSettings
    /// check it only after computing the blended values, so switching it off always wins over the
    /// setting.
    /// </summary>
    public static bool m_FogEnabled = true;
    public static bool m_LightingEnabled = true;

    /// <summary>
    /// m_Current is where a fade starts and m_Next is its target; once m_BlendStep reaches 1 only
    /// m_Next is visible.
    /// </summary>
    private EnvironmentSetting m_Current;
    private EnvironmentSetting m_Next;

    /// <summary>
    /// Fade position from 0 (all m_Current) to 1 (all m_Next), clamped at 1 in OnPreRender.
    /// </summary>
    private float m_BlendStep;
    private Camera m_GameCamera;

    private EnvironmentSetting m_Default;

    /// <summary>
    /// Seconds a BlendTo fade takes: each frame adds deltaTime / m_BlendTime to the step. With 0.5
    /// at 60 frames a second, each frame adds about 0.033, and the fade ends after about 30 frames.
    /// With 0 the division gives infinity and the step clamps straight to 1.
    /// </summary>
    public float m_BlendTime = 0.5f;
    /// <summary>
    /// Base fog distance: each setting scales it by m_fogDistanceMult for the fog end, and by that
    /// times m_fogStart for the fog start.
    /// </summary>
    public float m_FogDistance = 400.0f;

    public Light m_TrolleyLight;
    public Light m_SunLight;
    
    /// <summary>
    /// Replaced in Start by the camera's first child, so an inspector value here is not kept;
    /// m_SkyboxSurf has no such lookup and must be assigned before Update first runs.
    /// </summary>
    public GameObject m_Skybox;
    public GameObject m_SkyboxSurf;

	void Start()
    {
        m_GameCamera = GetComponent<Camera>();
        m_Skybox = transform.GetChild(0).gameObject;
        // Starting at 1 means no fade runs until BlendTo resets it to 0.
        m_BlendStep = 1.0f;

        // Fallback used until a real setting arrives: white fog and ambient, fog starting at 10%
        // of its end distance, no sky model, and black lights, which OnPreRender turns into both
        // lights being disabled.
        m_Default = ScriptableObject.CreateInstance<EnvironmentSetting>();
        m_Default.m_ambientColour = Vector3.one;
        m_Default.m_fogColour = Vector3.one;
        m_Default.m_fogDistanceMult = 1.0f;
        m_Default.m_fogStart = 0.1f;
        m_Default.m_skyModel = null;
        m_Default.m_sunColour = Vector3.zero;
        m_Default.m_trolleyLightColour = Vector3.zero;
        
        m_Current = m_Default;
        m_Next = m_Default;

        SelsaVan.AddToggle(0, "Toggle Fog", m_FogEnabled, new SelsaVan.CustomToggleCallback(ToggleFog));
        SelsaVan.AddToggle(1, "Toggle Lighting", m_LightingEnabled, new SelsaVan.CustomToggleCallback(ToggleLighting));
	}

    void Update()
    {
        // World rotation is reset every frame so the sky objects stay aligned to the world;
        // m_Skybox is a child of the camera and would otherwise turn with the view.
        m_Skybox.transform.rotation = Quaternion.identity;
        m_SkyboxSurf.transform.rotation = Quaternion.identity;
    }
	
	void OnPreRender ()
    {
        // Advances the fade by time, not by frame count, so its length does not depend on frame
        // rate; at 1 the values stay on m_Next every frame.
        m_BlendStep += Time.deltaTime / m_BlendTime;
        if (m_BlendStep > 1.0f)
        {
            m_BlendStep = 1.0f;
        }

        // Fog is forced on and linear every frame, then switched off at the end only when the
        // static flag says so.
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.Linear;

        // Example: m_FogDistance 400, current multiplier 1 and next 0.5, at step 0.5 gives an end
        // of Lerp(400, 200, 0.5) = 300. With fogStart 0.1 and 0.2, the start is Lerp(40, 40, 0.5)
        // = 40.
        RenderSettings.fogEndDistance = Mathf.Lerp(m_FogDistance * m_Current.m_fogDistanceMult, m_FogDistance * m_Next.m_fogDistanceMult, m_BlendStep);
        RenderSettings.fogStartDistance = Mathf.Lerp(m_FogDistance * m_Current.m_fogDistanceMult * m_Current.m_fogStart, m_FogDistance * m_Next.m_fogDistanceMult * m_Next.m_fogStart, m_BlendStep);

        RenderSettings.fogColor = new Color(
            Mathf.Lerp(m_Current.m_fogColour.x, m_Next.m_fogColour.x, m_BlendStep),
            Mathf.Lerp(m_Current.m_fogColour.y, m_Next.m_fogColour.y, m_BlendStep),
            Mathf.Lerp(m_Current.m_fogColour.z, m_Next.m_fogColour.z, m_BlendStep)
            );

        // The background matches the fog, so with the solid-colour clear chosen when there is no
        // sky model, distant geometry fades into the cleared background.
        m_GameCamera.backgroundColor = RenderSettings.fogColor;

        RenderSettings.ambientLight = new Color(
            Mathf.Lerp(m_Current.m_ambientColour.x, m_Next.m_ambientColour.x, m_BlendStep),
            Mathf.Lerp(m_Current.m_ambientColour.y, m_Next.m_ambientColour.y, m_BlendStep),
            Mathf.Lerp(m_Current.m_ambientColour.z, m_Next.m_ambientColour.z, m_BlendStep)
            );

        m_TrolleyLight.color = new Color(
            Mathf.Lerp(m_Current.m_trolleyLightColour.x, m_Next.m_trolleyLightColour.x, m_BlendStep),
            Mathf.Lerp(m_Current.m_trolleyLightColour.y, m_Next.m_trolleyLightColour.y, m_BlendStep),
            Mathf.Lerp(m_Current.m_trolleyLightColour.z, m_Next.m_trolleyLightColour.z, m_BlendStep)
            );

        // A light whose blended colour is exactly black is disabled rather than left on at zero;
        // with the default setting both lights start disabled.
        m_TrolleyLight.enabled = m_TrolleyLight.color != Color.black;

        m_SunLight.color = new Color(
                Mathf.Lerp(m_Current.m_sunColour.x, m_Next.m_sunColour.x, m_BlendStep),
                Mathf.Lerp(m_Current.m_sunColour.y, m_Next.m_sunColour.y, m_BlendStep),
                Mathf.Lerp(m_Current.m_sunColour.z, m_Next.m_sunColour.z, m_BlendStep)
                );
        
        m_SunLight.enabled = m_SunLight.color != Color.black;

        if (!m_FogEnabled)
        {
            RenderSettings.fog = false;
        }

        // With lighting off, both lights go off and the ambient becomes flat white, whatever the
        // blend computed.
        if (!m_LightingEnabled)
        {
            m_TrolleyLight.enabled = false;
            m_SunLight.enabled = false;
            RenderSettings.ambientLight = Color.white;
        }
	}

    /// <summary>
    /// The new fade starts from the previous target, not from the values on screen, so a fade still
    /// running jumps to its old target before fading on. The sky object switches at once when the
    /// fade starts, not when it ends.
    /// </summary>
    public void BlendTo(EnvironmentSetting Next)
    {
        m_Current = m_Next;
        m_Next = Next;

        m_BlendStep = 0.0f;

        UpdateSkybox(Next);
    }

    /// <summary>
    /// Gives the same result as a finished blend to Settings, but applied immediately and with the
    /// sky updated; later OnPreRender calls keep reapplying it because m_Current and m_Next both
    /// refer to Settings.
    /// </summary>
    public void ForceSettings(EnvironmentSetting Settings)
    {
        m_Current = Settings;
        m_Next = Settings;

        m_BlendStep = 1.0f;

        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.Linear;

        RenderSettings.fogEndDistance = m_FogDistance * Settings.m_fogDistanceMult;
        RenderSettings.fogStartDistance = m_FogDistance * Settings.m_fogDistanceMult * Settings.m_fogStart;

        RenderSettings.fogColor = new Color(
            Settings.m_fogColour.x,
            Settings.m_fogColour.y,
            Settings.m_fogColour.z
            );

        m_GameCamera.backgroundColor = RenderSettings.fogColor;

        RenderSettings.ambientLight = new Color(
            Settings.m_ambientColour.x,
            Settings.m_ambientColour.y,
            Settings.m_ambientColour.z
            );

        m_TrolleyLight.color = new Color(
            Settings.m_trolleyLightColour.x,
            Settings.m_trolleyLightColour.y,
            Settings.m_trolleyLightColour.z
            );

        m_TrolleyLight.enabled = m_TrolleyLight.color != Color.black;

        m_SunLight.color = new Color(
                Settings.m_sunColour.x,
                Settings.m_sunColour.y,
                Settings.m_sunColour.z
                );

        m_SunLight.enabled = m_SunLight.color != Color.black;

        UpdateSkybox(Settings);

        if (!m_FogEnabled)
        {
            RenderSettings.fog = false;
        }

        if (!m_LightingEnabled)
        {
            m_TrolleyLight.enabled = false;
            m_SunLight.enabled = false;
            RenderSettings.ambientLight = Color.white;
        }
    }

    /// <summary>
    /// No model gives a solid-colour clear, which uses the fog colour set as background. A model
    /// named exactly "skybox" shows m_Skybox. Any other model shows m_SkyboxSurf. Only the model's
    /// name is compared; the model object itself is not instantiated here.
    /// </summary>
    public void UpdateSkybox(EnvironmentSetting Settings)
    {
        if (Settings.m_skyModel == null)
        {
            m_Skybox.SetActive(false);
            m_SkyboxSurf.SetActive(false);
            m_GameCamera.clearFlags = CameraClearFlags.Color;
        }
        else if (Settings.m_skyModel.name == "skybox")
        {
            m_Skybox.SetActive(true);
            m_Skybox.transform.rotation = Quaternion.identity;
            m_SkyboxSurf.SetActive(false);

            m_GameCamera.clearFlags = CameraClearFlags.Skybox;
        }
        else
        {
            m_Skybox.SetActive(false);
            m_SkyboxSurf.SetActive(true);
            m_SkyboxSurf.transform.rotation = Quaternion.identity;

            m_GameCamera.clearFlags = CameraClearFlags.Skybox;
        }
    }

    /// <summary>
    /// Only records the flag; the change appears on the next OnPreRender, or on the next
    /// ForceSettings call.
    /// </summary>
    public void ToggleFog(bool value)
    {
        m_FogEnabled = value;
    }

    public void ToggleLighting(bool value)
    {
        m_LightingEnabled = value;
    }
}
