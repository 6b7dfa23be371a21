/*
 * Runs an in-game debug overlay: it captures log messages into a capped list and shows one
 * draggable IMGUI window whose content is chosen by swapping delegates. Update calls
 * m_UpdateScreen and OnGUI draws GUI.Window with m_DrawScreen, and each Init_ method sets both
 * delegates and the window rect, so control moves from the hidden trigger state to the menu, on to
 * the Console, System, Application, Hierarchy or Helpers screens, and back through their X
 * buttons. Static wrappers route outside calls to the single instance in m_Instance. They fill
 * fixed-size slot lists of functions, toggles, variables, text lines and code timers, which the
 * User tab and the helper panel display. The scratch fields m_tCount and m_tNoData are shared by
 * many loops, so callbacks run inside those loops can change them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Simple instant in game console
[ExecuteInEditMode]
public class SelsaVan : MonoBehaviour {

	/// <summary>
	/// Parameterless action stored by AddFunction; it runs when its button is pressed in the User
	/// &gt; Function tab.
	/// </summary>
	public delegate void  CustomFunctionCallback();
	/// <summary>
	/// Toggle callback; UserMenu calls it with the new state only when the user flips the toggle.
	/// </summary>
	public delegate void  CustomToggleCallback(Boolean lState);

	/// <summary>
	/// Start-up mode read by InitSelsaVan, Start, UnityLogCallback and _State. On arms the hidden
	/// trigger at Start. Passive captures logs but opens nothing until State() picks On or Off. Off
	/// skips creating the log list and registering the callback.
	/// </summary>
	public enum eBehaviors
	{
		Passive,
		On,
		Off,
	}
	
	/// <summary>
	/// Prefix choice for ConsoleLog.Display: None shows only the text, Time prefixes
	/// realtimeSinceStartup and Frame prefixes the frame number. The Console tab uses Time.
	/// </summary>
	public enum eLogPassage
	{
		None,
		Time,
		Frame,
	}

	public eBehaviors m_State = eBehaviors.On;
	public GUISkin m_Skin;
	
	[Header("~ Console ~")]
	public int m_MaxLogs = 500;
	/// <summary>
	/// When true, the static Log wrappers call Debug.* instead of appending straight to the overlay
	/// list. While the log callback is registered, those messages can still arrive through it, this
	/// time with Unity's stack trace.
	/// </summary>
	public bool m_ForceToConsole;
	/// <summary>
	/// Named log pages. A message containing "[name]" is tagged with bit (index + 1), and bit 0 is
	/// the Default page for untagged messages. Because pages are bits of an int, distinct bits
	/// exist only for up to 31 names.
	/// </summary>
	public List<string> m_PageList;
	
	[HeaderAttribute("~ Helpers ~")]
	public bool m_FPS = true;
	public bool m_TimeControls;
	public bool m_GameTime;
	public bool m_Memory;
	public bool m_Position;
	public bool m_Timer;
	public bool m_Custom;

	/// <summary>
	/// Text of the header box at the top of every window.
	/// </summary>
	public const string m_SelsaVanVersion = "SelsaVan v1.06";

	/// <summary>
	/// The single active instance. InitSelsaVan sets it, called either from Awake or lazily by the
	/// Instance getter.
	/// </summary>
	private static SelsaVan m_Instance;

	/// <summary>
	/// One captured message with the frame and time it arrived, a color by type, a page bitmask and
	/// the open or closed state of its stack view.
	/// </summary>
	[Serializable]
	public class ConsoleLog
	{
		public String m_Text;
		public String m_Stack;
		public int m_Frame;
		public float m_Time;
		public Color m_Color;
		public LogType m_Type;
		public int m_Page;
		public Boolean m_Foldout;

		// Constructor
		public ConsoleLog (string lCondition, string lStackTrace, LogType lType, int lPage)
		{
			m_Text = lCondition;
			// Only errors, asserts, exceptions and warnings keep their stack trace below. Plain
			// logs keep an empty stack and get no Stack button.
			m_Stack = "";
			m_Type = lType;
			// Frame and time are read in the constructor, so they record when the message reached
			// the callback.
			m_Frame = Time.frameCount;
			m_Time = Time.realtimeSinceStartup;
			// Page bitmask as built by UnityLogCallback: bit 0 is Default, bit n + 1 is
			// m_PageList[n].
			m_Page = lPage;
			m_Foldout = false;
			
			switch (lType)
			{
				case LogType.Error:	
				case LogType.Assert:
				case LogType.Exception:	
					m_Color = Color.red;
					m_Stack = lStackTrace;
				break;	
				case LogType.Warning:
					m_Color = Color.yellow;	
					m_Stack = lStackTrace;
				break;	
				case LogType.Log:
					m_Color = Color.white;	
				break;
			}
		}
		
		/// <summary>
		/// Draws the message with a Stack button beside it. The button flips m_Foldout, which is
		/// stored per entry, so an expanded stack stays open across frames until pressed again.
		/// </summary>
		private void DisplayStack (String lText)
		{
			GUILayout.BeginHorizontal();
			{
				GUILayout.TextArea(lText);
				if (GUILayout.Button("Stack",GUILayout.Width(80)))
				{
					m_Foldout = !m_Foldout;
				}
			}
			GUILayout.EndHorizontal();
			if (m_Foldout)
			{
				GUILayout.TextArea(m_Stack);
			}
		}
		
		/// <summary>
		/// Sets GUI.contentColor to the entry color before drawing; the Console tab resets it to
		/// white after its loop. Plain logs draw a TextArea, and the other types go through
		/// DisplayStack so they get the Stack button.
		/// </summary>
		public void Display (eLogPassage lLogPassage)
		{
			GUI.contentColor = m_Color;
			switch (lLogPassage)
			{
				case eLogPassage.None:
					switch (m_Type)
					{
						case LogType.Error:	
						case LogType.Assert:
						case LogType.Warning:
						case LogType.Exception:	
							DisplayStack(m_Text);
						break;	
						case LogType.Log:
							GUILayout.TextArea(m_Text);
						break;
					}
				break;
				case eLogPassage.Time:
					switch (m_Type)
					{
						case LogType.Error:	
						case LogType.Assert:
						case LogType.Warning:
						case LogType.Exception:	
							// For example, an entry logged at 12.3456 seconds shows as "12.35 ~
							// text".
							DisplayStack(m_Time.ToString("f2") + " ~ " + m_Text);
						break;	
						case LogType.Log:
							GUILayout.TextArea(m_Time.ToString("f2") + " ~ " + m_Text);
						break;
					}
				break;
				case eLogPassage.Frame:
					switch (m_Type)
					{
						case LogType.Error:	
						case LogType.Assert:
						case LogType.Warning:
						case LogType.Exception:	
							DisplayStack(m_Frame.ToString("f2") + " ~ " + m_Text);
						break;	
						case LogType.Log:
							GUILayout.TextArea(m_Frame.ToString("f2") + " ~ " + m_Text);
						break;
					}
				break;
			}
		}
	}

	/// <summary>
	/// Slot in a fixed 16-entry list. An empty name hides the slot in the User menu, and a null
	/// callback marks it free for automatic index picking.
	/// </summary>
	private class CustomFunction
	{
		public String m_DisplayName = "";
		public CustomFunctionCallback m_Callback = null;
		
		// Constructor
		public CustomFunction ()
		{
			
		}
	}

	/// <summary>
	/// Toggle slot. m_State holds the value drawn in the User menu and passed to the callback when
	/// it changes.
	/// </summary>
	private class CustomToggles
	{
		public String m_DisplayName = "";
		public Boolean m_State = false;
		public CustomToggleCallback m_Callback = null;

		// Constructor
		public CustomToggles ()
		{
			
		}
	}

	/// <summary>
	/// Slider slot. The user edits m_Value between m_Min and m_Max, and the caller reads it back
	/// through the next CustomVariable call that uses the same name.
	/// </summary>
	private class CustomVariables
	{
		public String m_DisplayName = "";
		public float m_Value = 0;
		public float m_Min = 0;
		public float m_Max = 0;

		// Constructor
		public CustomVariables ()
		{
			
		}
	}

	/// <summary>
	/// Holds the start time set by StartTimer and, after EndTimer, the elapsed milliseconds as text
	/// for the helper panel.
	/// </summary>
	protected class CodeTimer
	{
		public Boolean m_TimerStarted = false;
		public float m_Time = 0;
		public String m_DisplayString = "";

		// Constructor
		public CodeTimer ()
		{
			
		}
	}

	private delegate void DrawScreen ();
	private delegate void UpdateScreen ();

	/// <summary>
	/// Runs once per Update; it is null while a screen needs no per-frame work.
	/// </summary>
	private UpdateScreen m_UpdateScreen;
	/// <summary>
	/// Window function handed to GUI.Window in OnGUI; null hides the overlay.
	/// </summary>
	private GUI.WindowFunction m_DrawScreen;
	/// <summary>
	/// Multicast chain of helper sections. Init_Helpers builds it and Draw_Helpers invokes it
	/// inside the window.
	/// </summary>
	private DrawScreen m_DrawSubScreen;

	/// <summary>
	/// Virtual screen size in GUI units after ScreenMatrix scaling. Window rects use these units
	/// because GUI.matrix scales them up to pixels.
	/// </summary>
	private int m_ScreenWidth;
	private int m_ScreenHeight;
	private int m_ButtonWidth;

	/// <summary>
	/// Bitmask of log types shown in the Console tab, one bit per (1 &lt;&lt; (int)LogType). The
	/// value -1 shows every type. Unticking Warning (value 2) gives -1 &amp; ~4, which keeps every
	/// bit except bit 2.
	/// </summary>
	private int m_FilterType = -1;
	/// <summary>
	/// Page mask shown in the Console tab. It starts at 1, so only the Default page is visible. An
	/// entry shows when its own page mask shares any bit with this one.
	/// </summary>
	private int m_Filter = 1;
	/// <summary>
	/// Set when content changes. The next Repaint measures the last layout rect to resize the
	/// window or the scroll content, then clears the flag.
	/// </summary>
	private Boolean m_CalculateSize = false;

	/// <summary>
	/// Scroll area inside the log window, placed below the header and the toolbar.
	/// </summary>
	private Rect m_ScrollPosRect;
	/// <summary>
	/// Content rect of that scroll area; its height is corrected on Repaint to fit the drawn
	/// entries.
	/// </summary>
	private Rect m_ScrollViewRect;
	private Vector2 m_ScrollPos;
	private Rect m_WindowRect;
	private Rect m_TitleRect;
	private Rect m_ExitRect;

	/// <summary>
	/// Edge band for the three-finger gesture: 10% of the shorter screen side. A 1080x1920 screen
	/// gives 108 pixels.
	/// </summary>
	private float m_TouchThreshold;

	private List<CodeTimer> m_CodeTimer;
	private List<String> m_CustomText;
	private List<CustomFunction> m_CustomFunctions;
	private List<CustomToggles> m_CustomToggles;
	private List<CustomVariables> m_CustomVariables;
	private List<ConsoleLog> m_ConsoleLog;

	private int m_ToolbarIndex;
	private int m_SubToolbarIndex;

	/// <summary>
	/// Parentless transforms found at the last refresh.
	/// </summary>
	private List<Transform> m_RootTransformList;
	private Transform m_SelectedTransfrom;
	/// <summary>
	/// Expanded path in the hierarchy view, indexed by depth. Index 0 is the expanded root and
	/// index n is the expanded child at level n.
	/// </summary>
	private List<Transform> m_HierarchySelection;

	/// <summary>
	/// Edges already claimed during the three-finger check: 1 left, 2 right, 4 bottom, 8 top. Touch
	/// positions have a bottom-left origin.
	/// </summary>
	private int m_tPos;
	/// <summary>
	/// Scale matrix built by ScreenMatrix and applied as GUI.matrix in OnGUI.
	/// </summary>
	private Matrix4x4 m_tMatrix;
	/// <summary>
	/// Shared loop counter used by many methods and by UnityLogCallback, so it can change whenever
	/// a callback runs in the middle of a loop.
	/// </summary>
	private int m_tCount;
	private Boolean m_tNoData;
	private Boolean m_tTouchActive = true;

	/// <summary>
	/// Toolbar labels. Each label's position matches the case number in the switch that draws that
	/// tab.
	/// </summary>
	private string[] m_MenuToolbarLabels = new string[] {"Main","Helper","Quality", "User"};
	private string[] m_UserToolbarLabels = new string[] {"Function","Toggle", "Variable"};	
	private string[] m_SystemToolbarLabels = new string[] {"Unity","OS","Device"};	
	private string[] m_LogToolbarLabels = new string[] {"Console", "Filter", "Search"};	

	/// <summary>
	/// In play mode, finds a SelsaVan in the scene and initializes it if none is registered yet.
	/// Outside play mode it returns m_Instance as it is, which may be null. If the scene has no
	/// SelsaVan, FindObjectOfType returns null and the call on it throws.
	/// </summary>
	private static SelsaVan Instance
	{
		get
		{
			if (Application.isPlaying && m_Instance == null)
			{
				GameObject.FindObjectOfType<SelsaVan>().InitSelsaVan();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// With an instance present and m_ForceToConsole off, the text is appended to the overlay
	/// directly with an empty stack and never reaches Unity's console. Otherwise it goes through
	/// Debug.Log.
	/// </summary>
	public static void Log(String message, Boolean lConsole = false)
	{
		if (m_Instance != null && Instance.m_ForceToConsole == false)
		{
			Instance.UnityLogCallback(message, "", LogType.Log);	
		}
		else
		{
			Debug.Log(message);
		}
	}

	public static void LogError(String message, Boolean lConsole = false)
	{
		if (m_Instance != null && Instance.m_ForceToConsole == false)
		{
			Instance.UnityLogCallback(message, "", LogType.Error);	
		}
		else
		{
			Debug.LogError(message);
		}
	}

	public static void LogException(Exception exception, Boolean lConsole = false)
	{
		if (m_Instance != null && Instance.m_ForceToConsole == false)
		{
			// Only the exception's Message is stored; its type name and stack trace are not kept.
			Instance.UnityLogCallback(exception.Message, "", LogType.Exception);	
		}
		else
		{
			Debug.LogException(exception);
		}
	}

	public static void LogWarning(String message, Boolean lConsole = false)
	{
		if (m_Instance != null && Instance.m_ForceToConsole == false)
		{
			Instance.UnityLogCallback(message, "", LogType.Warning);	
		}
		else
		{
			Debug.LogWarning(message);
		}
	}

	/// <summary>
	/// The Add, CustomText and CustomVariable wrappers go through Instance, so they can create the
	/// instance lazily in play mode. The Remove, timer and State wrappers do nothing until an
	/// instance exists.
	/// </summary>
	public static int AddFunction (int lIndex,String lName, CustomFunctionCallback lCallback)
	{
		return Instance._AddFunction(lIndex, lName, lCallback);
	}

	public static void RemoveFunction (int lIndex)
	{
		if (m_Instance!=null) {
			Instance._RemoveFunction(lIndex);
		}
	}

	public static int AddToggle (int lIndex, String lName, Boolean lState, CustomToggleCallback lCallback)
	{
		return Instance._AddToggle(lIndex, lName, lState, lCallback);
	}

	public static void RemoveToggle (int lIndex)
	{
		if (m_Instance!=null) {
			Instance._RemoveToggle(lIndex);
		}
	}

	public static void StartTimer (int lTimerIndex)
	{
		if (m_Instance!=null) {
			Instance._StartTimer(lTimerIndex);
		}
	}
	
	public static void EndTimer (int lTimerIndex)
	{
		if (m_Instance!=null) {
			Instance._EndTimer(lTimerIndex);
		}
	}

	public static int CustomText (int lIndex, String lText)
	{
		return Instance._CustomText(lIndex, lText);
	}

	/// <summary>
	/// The caller's variable is passed by ref so that it takes the slider value once the slot
	/// already holds the same name.
	/// </summary>
	public static int CustomVariable (int lIndex, String lText, ref float lValue, float lMin, float lMax)
	{
		return Instance._CustomVariable(lIndex, lText, ref lValue, lMin, lMax);
	}

	public static void State (eBehaviors lState)
	{
		if (m_Instance!=null) {
			Instance._State(lState);
		}
	}

	/// <summary>
	/// Lets outside editor code draw the time-control row without opening the overlay window.
	/// </summary>
	public static void EditorDrawHelper()
	{
		if (m_Instance!=null) {
			m_Instance.Draw_HelpersTimeControls();
		}
	}

	/// <summary>
	/// Runs one frame of FPS and game-time bookkeeping. It returns true on the frame a full second
	/// has built up, after taking that second off. The order matters: the FPS and GameTime updates
	/// test m_Timeleft &gt;= 1 before Update_HelperEnd subtracts it.
	/// </summary>
	public static Boolean EditorUpdateHelper()
	{
		if (m_Instance!=null) {
			m_Instance.Update_HelperStart();
			m_Instance.Update_HelperFPS();
			m_Instance.Update_HelpersGameTime();
			return m_Instance.Update_HelperEnd();
		}
		return false;
	}

	/// <summary>
	/// Draws the User tabs at the given button width and returns whether an instance existed to
	/// draw them.
	/// </summary>
	public static Boolean EditorUserMenu(float lWidth)
	{
		if (m_Instance!=null) {
			m_Instance.UserMenu(lWidth);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears both delegates so nothing draws or polls before Start. Only the first instance claims
	/// the static slot.
	/// </summary>
	void Awake ()
	{
		m_UpdateScreen = null;
		m_DrawScreen = null;

		if (m_Instance == null)
		{
			InitSelsaVan();
		}
	}

	private void InitSelsaVan ()
	{
		m_Instance = this;
		
		if (m_State != eBehaviors.Off)
		{
			m_ConsoleLog = new List<ConsoleLog>();
			// RegisterLogCallback replaces any handler registered earlier; Start registers the
			// same handler again.
			Application.RegisterLogCallback(UnityLogCallback);
		}		
	}

	// Use this for initialization
	void Start () 
	{	
		// _State only acts while the mode is Passive. Called with Passive itself, it reassigns
		// Passive and starts nothing, so a Passive object captures logs but waits for an outside
		// State() call.
		_State(m_State);
		if (m_State != eBehaviors.Off)
		{
			if (m_State == eBehaviors.On)
			{
				Init_Inital();
			}
			Application.RegisterLogCallback(UnityLogCallback);
		}
		// Computed here, so a later change in screen size or orientation does not update the edge
		// band.
		m_TouchThreshold = Mathf.Min (Screen.height, Screen.width) * 0.1f;
	}

	void Update ()
	{	
		if (m_UpdateScreen!=null) {
			m_UpdateScreen();	
		}
	}

	void OnGUI() 
	{
		if (m_DrawScreen!=null) {
			// The matrix must be set before GUI.Window so the window, laid out in virtual units,
			// scales to the real screen. 1024 is the window ID passed on to the draw function.
			GUI.matrix = m_tMatrix;
			if (m_Skin!=null) {
				GUI.skin = m_Skin;
			}
			// GUI.Window returns the rect after any drag, and storing it keeps the window where
			// the user left it.
			m_WindowRect = GUI.Window(1024, m_WindowRect, m_DrawScreen, "");
		}
	}
	
	#region Initalise SelsaVan 

	/// <summary>
	/// Hidden state: no window, only polling for the opening gesture or key.
	/// </summary>
	private void Init_Inital ()
	{
		m_UpdateScreen = Update_Inital;
		m_DrawScreen = null;
	}
	
	/// <summary>
	/// On touch platforms, three fingers must each land in a different edge band. A touch in the
	/// middle, or on an edge already claimed, clears m_tTouchActive. For example, touches near the
	/// left, right and bottom edges give m_tPos = 1|2|4 = 7 and open the menu. PS3 and Xbox 360
	/// have no trigger. Every other platform opens the menu while Right Alt is held and 0 is
	/// pressed.
	/// </summary>
	private void Update_Inital ()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
			case RuntimePlatform.Android:
			case RuntimePlatform.MetroPlayerARM:
			case RuntimePlatform.WP8Player:
				if (Input.touchCount == 3)
				{
					m_tPos = 0;
					m_tTouchActive = true;
					for (m_tCount = 0;m_tCount < 3;m_tCount++)
					{
						Touch lTouch = Input.GetTouch(m_tCount);
						if (lTouch.position.x < m_TouchThreshold && (m_tPos & 1) == 0)
						{
							m_tPos |= 1;
						}
						else
						if (lTouch.position.x > Screen.width-m_TouchThreshold && (m_tPos & 2) == 0)
						{
							m_tPos |= 2;
						}
						else
						if (lTouch.position.y < m_TouchThreshold && (m_tPos & 4) == 0)
						{
							m_tPos |= 4;
						}
						else
						if (lTouch.position.y > Screen.height-m_TouchThreshold && (m_tPos & 8) == 0)
						{
							m_tPos |= 8;
						}
						else
						{
							m_tTouchActive = false;
						}
					}
					
					if (m_tTouchActive)
					{
						Init_Menu();
					}
				}
			break;
			case RuntimePlatform.PS3:
			case RuntimePlatform.XBOX360:
			break;
			default:
				if (Input.GetKey(KeyCode.RightAlt) && Input.GetKeyDown("0"))
				{
					Init_Menu();
				}
			break;
		}
	}
	
	#endregion

	#region Main Menu

	/// <summary>
	/// Recomputes the scale first, so a scale button takes effect, then stops gesture polling. The
	/// height of 0 marks the window for auto-sizing: the first Repaint sets the height from the
	/// content and recenters it. On a virtual width of 700 the 400-wide window starts at x = 150.
	/// </summary>
	private void Init_Menu ()
	{
		ScreenMatrix();
		m_UpdateScreen = null;
		m_DrawScreen = Draw_Menu;
		
		m_CalculateSize = true;
		m_WindowRect = new Rect((m_ScreenWidth- 400) / 2,(m_ScreenHeight-0) / 2, 400, 0 );
		m_ButtonWidth = (int)m_WindowRect.width;
		DoTitleBar();
	}

	private void Draw_Menu (int lWindowID)
	{
		GUILayout.Box(m_SelsaVanVersion, GUILayout.Height(30));
		// Drawn with an absolute rect over the right end of the header box, so it needs no layout
		// space.
		if (GUI.Button(m_ExitRect, "X"))
		{
			Init_Inital();
		}
		m_ToolbarIndex = GUILayout.Toolbar(m_ToolbarIndex, m_MenuToolbarLabels);
		// GUI.changed also turns true when the toolbar selection changes, which forces a resize
		// for the new tab's content.
		if (GUI.changed)
		{
			m_CalculateSize = true;
		}
		switch (m_ToolbarIndex)
		{
			case 0:
				if (GUILayout.Button("Console",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					Init_Log();
				}
				if (GUILayout.Button("Application",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					Init_Application();
				}
				if (GUILayout.Button("Hierarchy",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					Init_Hierarchy();
				}
				if (GUILayout.Button("System",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					Init_System();
				}
				GUILayout.Box("","Line");
				GUILayout.BeginHorizontal();
				GUILayout.Space(20);
				GUILayout.Label("SelsaVan Scale");
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				// A smaller base width means a larger scale. On an 1800-pixel-wide screen, "-2"
				// (900) gives a scale of 2 and "+2" (500) gives 3.6. Init_Menu rebuilds the matrix
				// and recenters the window.
				if (GUILayout.Button("-2",GUILayout.Height(32)))
				{
					m_ScreenScaleWidth = 900;
					Init_Menu();
				}
				if (GUILayout.Button("-1",GUILayout.Height(32)))
				{
					m_ScreenScaleWidth = 800;
					Init_Menu();
				}
				if (GUILayout.Button("0",GUILayout.Height(32)))
				{
					m_ScreenScaleWidth = 700;
					Init_Menu();
				}
				if (GUILayout.Button("+1",GUILayout.Height(32)))
				{
					m_ScreenScaleWidth = 600;
					Init_Menu();
				}
				if (GUILayout.Button("+2",GUILayout.Height(32)))
				{
					m_ScreenScaleWidth = 500;
					Init_Menu();
				}
				GUILayout.EndHorizontal();
				GUILayout.Box("","Line");
				GUILayout.BeginHorizontal();
				GUILayout.Space(20);
					GUILayout.Label("Target Frame Rate "+Application.targetFrameRate.ToString());
				GUILayout.EndHorizontal();
				// Each draw writes the floored slider value back to targetFrameRate, within the
				// slider range of 10 to 60.
				Application.targetFrameRate = Mathf.FloorToInt(GUILayout.HorizontalSlider(Application.targetFrameRate, 10f, 60.0f));
			break;		
			case 1:
				// The Helpers button is disabled when all six checked flags are off. Each of those
				// flags adds a draw section, so an enabled button always opens with at least one
				// section.
				if (m_FPS == false && m_Memory == false && m_Position == false && m_Timer == false && m_Custom == false && m_TimeControls == false)
				{
					GUI.enabled = false;
				}
				if (GUILayout.Button("Helpers",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					Init_Helpers();
				}
				GUI.enabled = true;
				GUILayout.BeginHorizontal();
				GUILayout.Space(32);
				GUILayout.BeginVertical();
					m_FPS = GUILayout.Toggle(m_FPS, "Frame Rate", GUILayout.Width(m_ButtonWidth));
					m_TimeControls = GUILayout.Toggle(m_TimeControls, "Time Controls", GUILayout.Width(m_ButtonWidth));
					m_GameTime = GUILayout.Toggle(m_GameTime, "Game Time", GUILayout.Width(m_ButtonWidth));
					m_Memory = GUILayout.Toggle(m_Memory, "Memory", GUILayout.Width(m_ButtonWidth));
					m_Position = GUILayout.Toggle(m_Position, "Mouse Position", GUILayout.Width(m_ButtonWidth));
					m_Timer = GUILayout.Toggle(m_Timer, "Code Timers", GUILayout.Width(m_ButtonWidth));
					m_Custom = GUILayout.Toggle(m_Custom, "Custom Text", GUILayout.Width(m_ButtonWidth));
				GUILayout.EndVertical();
				GUILayout.EndHorizontal();
			break;		
			case 2:
				// The current level's name comes from QualitySettings.names.
				GUILayout.Label(string.Format("  Current: {0}",QualitySettings.names[QualitySettings.GetQualityLevel()]));
				if (GUILayout.Button("Fastest",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					// The buttons pass fixed indices 0 to 5 straight to SetQualityLevel.
					QualitySettings.SetQualityLevel(0);
				}
				if (GUILayout.Button("Fast",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					QualitySettings.SetQualityLevel(1);
				}
				if (GUILayout.Button("Simple",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					QualitySettings.SetQualityLevel(2);
				}
				if (GUILayout.Button("Good",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					QualitySettings.SetQualityLevel(3);
				}
				if (GUILayout.Button("Beautiful",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					QualitySettings.SetQualityLevel(4);
				}
				if (GUILayout.Button("Fantastic",GUILayout.Width(m_ButtonWidth),GUILayout.Height(32)))
				{
					QualitySettings.SetQualityLevel(5);
				}
			break;	
			case 3:
				UserMenu(m_ButtonWidth);
			break;
		}

		// Layout rects are valid only during Repaint. The bottom of the last control plus 4
		// becomes the window height. On the first sizing the window is also centered vertically: a
		// virtual height of 600 and content of 300 give y = 150.
		if (m_CalculateSize == true && Event.current.type == EventType.Repaint)
		{	
			m_CalculateSize = false;
			Rect lRect = GUILayoutUtility.GetLastRect();
			if (m_WindowRect.height == 0)
			{
				m_WindowRect.height = lRect.yMax + 4;
				m_WindowRect.y = (m_ScreenHeight - m_WindowRect.height) / 2;
			}
			else
			{
				m_WindowRect.height = lRect.yMax + 4;
			}
		}		
		// Called last, so the buttons above receive their clicks before dragging uses the event.
		// Any other part of the window drags it.
		GUI.DragWindow();
	}

	/// <summary>
	/// Slots with empty names are skipped, so cleared slots leave no gaps on screen.
	/// </summary>
	private void UserMenu (float lButtonWidth)
	{
		m_SubToolbarIndex = GUILayout.Toolbar(m_SubToolbarIndex, m_UserToolbarLabels);
		GUILayout.Space(2);
		switch (m_SubToolbarIndex)
		{
			case 0:
				if (m_CustomFunctions != null && m_CustomFunctions.Count > 0)
				{
					for (m_tCount = 0; m_tCount < m_CustomFunctions.Count; m_tCount++)
					{
						if (string.IsNullOrEmpty(m_CustomFunctions[m_tCount].m_DisplayName) == false)
						{
							if (GUILayout.Button(m_CustomFunctions[m_tCount].m_DisplayName,GUILayout.Width(lButtonWidth),GUILayout.Height(32)))
							{
								// A callback can itself use m_tCount, for example through
								// AddFunction or a log call, so the index is saved and restored to
								// keep this loop on track.
								int lCount = m_tCount;
								m_CustomFunctions[m_tCount].m_Callback();
								m_tCount = lCount;
							}
						}
					}
				}
				else
				{
					GUILayout.Label("NO CUSTOM FUNCTIONS");
				}
			break;
			case 1:
				if (m_CustomToggles != null && m_CustomToggles.Count > 0)
				{
					for (m_tCount = 0; m_tCount < m_CustomToggles.Count; m_tCount++)
					{
						m_tNoData = false;
						if (string.IsNullOrEmpty(m_CustomToggles[m_tCount].m_DisplayName) == false)
						{
							// m_tNoData is reused here to hold the toggle result. The callback
							// fires only when the result differs from the stored state.
							m_tNoData = GUILayout.Toggle(m_CustomToggles[m_tCount].m_State, m_CustomToggles[m_tCount].m_DisplayName,GUILayout.Width(lButtonWidth),GUILayout.Height(32));
							if (m_tNoData != m_CustomToggles[m_tCount].m_State)
							{
								m_CustomToggles[m_tCount].m_State = m_tNoData;
								int lCount = m_tCount;
								m_CustomToggles[m_tCount].m_Callback(m_CustomToggles[m_tCount].m_State);
								m_tCount = lCount;
							}
						}
					}
				}
				else
				{
					GUILayout.Label("NO CUSTOM TOGGLES");
				}
			break;
			case 2:
				if (m_CustomVariables != null && m_CustomVariables.Count > 0)
				{
					for (m_tCount = 0; m_tCount < m_CustomVariables.Count; m_tCount++)
					{
						m_tNoData = false;
						if (string.IsNullOrEmpty(m_CustomVariables[m_tCount].m_DisplayName) == false)
						{
							// The slider edits the slot directly; the caller picks the value up on
							// its next CustomVariable call with the same text.
							m_CustomVariables[m_tCount].m_Value = GUILayout.HorizontalSlider(m_CustomVariables[m_tCount].m_Value, m_CustomVariables[m_tCount].m_Min, m_CustomVariables[m_tCount].m_Max);
						}
					}
				}
				else
				{
					GUILayout.Label("NO CUSTOM VARIABLES");
				}
			break;
		}	
	}
	
	#endregion

	#region Display Log

	/// <summary>
	/// Opens the log view over the whole virtual screen.
	/// </summary>
	private void Init_Log ()
	{
		m_UpdateScreen = null;
		m_DrawScreen = Draw_Log;
		ResizeLogWindow(new Rect(0, 0, m_ScreenWidth, m_ScreenHeight));
	}

	/// <summary>
	/// Public so outside code can lay the log view into its own rect. The scroll area starts 60
	/// units down, below the header and the toolbar. The content width leaves 34 units for the
	/// scrollbar, and the content height starts at twice the visible height until Repaint corrects
	/// it. A 700x500 window gives a 700x440 area and 666x880 content.
	/// </summary>
	public void ResizeLogWindow (Rect lWindow)
	{
		m_WindowRect = lWindow;
		DoTitleBar();		
		m_ScrollPos = Vector2.zero;		
		m_ScrollPosRect = new Rect(m_WindowRect.x,m_WindowRect.y + 60, m_WindowRect.width, m_WindowRect.height - 60);
		m_ScrollViewRect = new Rect (0, 0, m_ScrollPosRect.width - 34, m_ScrollPosRect.height * 2);
		m_CalculateSize = true;
	}

	/// <summary>
	/// Draws only the log body, using ID 0, so the header and X button are left out. This lets
	/// other GUI code embed the log view.
	/// </summary>
	public static void Draw_Log ()
	{
		if (m_Instance != null)
		{
			m_Instance.Draw_Log(0);
		}
	}
	
	public static void Draw_LogInit (Rect lWindow)
	{
		if (m_Instance != null)
		{
			m_Instance.ResizeLogWindow (lWindow);
		}
	}

	private void Draw_Log (int windowID)
	{
		// OnGUI passes window ID 1024, so the header appears only when the log view is drawn as
		// the overlay window.
		if (windowID > 0)
		{
			GUILayout.Box(m_SelsaVanVersion, GUILayout.Height(30));
			if (GUI.Button(m_ExitRect, "X"))
			{
				Init_Menu();
			}
		}		
		m_ToolbarIndex = GUILayout.Toolbar(m_ToolbarIndex, m_LogToolbarLabels);
		if (GUI.changed)
		{
			// A tab switch resets the scroll and asks for a resize, because the content changes
			// completely.
			m_ScrollPos = Vector2.zero;
			m_CalculateSize = true;
		}
		int lTemp = 0;

		switch (m_ToolbarIndex)
		{
			case 0:
				m_ScrollPos = GUI.BeginScrollView(m_ScrollPosRect, m_ScrollPos, m_ScrollViewRect);
				GUILayout.BeginArea(m_ScrollViewRect);
				GUILayout.BeginVertical();
				{
					lTemp = 0;
					for (m_tCount = 0;m_tCount < m_ConsoleLog.Count;m_tCount++)
					{
						// An entry needs both its type bit set in m_FilterType and a page bit
						// shared with m_Filter. An entry tagged only with page mask 4 stays hidden
						// while m_Filter is 1.
						if ((m_FilterType & (1 << (int)m_ConsoleLog[m_tCount].m_Type)) != 0)
						{
							if ((m_Filter & m_ConsoleLog[m_tCount].m_Page) != 0)
							{
								m_ConsoleLog[m_tCount].Display(eLogPassage.Time);
								lTemp++;
							}
						}
					}
					
					// With no visible entries the content height keeps its previous value.
					if (Event.current.type == EventType.Repaint && lTemp > 0)
					{
						Rect lRect = GUILayoutUtility.GetLastRect();
						m_ScrollViewRect.height = lRect.yMax + 4;
					}
					GUI.contentColor = Color.white;
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
				GUI.EndScrollView();
			break;
			case 1:
				m_ScrollPos = GUI.BeginScrollView(m_ScrollPosRect, m_ScrollPos, m_ScrollViewRect);
				GUILayout.BeginArea(m_ScrollViewRect);
				GUILayout.BeginVertical();
				{
					GUILayout.Label("Types:");
					GUILayout.BeginHorizontal();
					GUILayout.Space(32);
					GUILayout.BeginVertical();
					{
						lTemp = 0;
						// Walks Error through Exception, values 0 to 4 of Unity's LogType. Each
						// toggle sets or clears its bit; -1 - lTemp equals ~lTemp.
						for (LogType lType = LogType.Error; lType <= LogType.Exception; lType++)
						{
							lTemp = 1 << (int)lType;
							if (GUILayout.Toggle((m_FilterType & lTemp) != 0,lType.ToString()))
							{
								m_FilterType = m_FilterType | lTemp;
							}
							else
							{
								m_FilterType = m_FilterType & (-1 - lTemp);
							}
						}
					}
					GUILayout.EndVertical();
					GUILayout.EndHorizontal();
					GUILayout.Space(10);

					GUILayout.Label("Pages:");
					GUILayout.BeginHorizontal();
					GUILayout.Space(32);
					GUILayout.BeginVertical();
					{
						// Default is bit 0 and named pages start at bit 1, matching the tagging in
						// UnityLogCallback.
						lTemp = 1;
						if (GUILayout.Toggle((m_Filter & lTemp) != 0,"Default"))
						{
							m_Filter = m_Filter | lTemp;
						}
						else
						{
							m_Filter = m_Filter & (-1 - lTemp);
						}
						for (m_tCount = 0;m_tCount < m_PageList.Count; m_tCount++)
						{
							lTemp = 1 << (m_tCount + 1);
							if (GUILayout.Toggle((m_Filter & lTemp) != 0,m_PageList[m_tCount]))
							{
								m_Filter = m_Filter | lTemp;
							}
							else
							{
								m_Filter = m_Filter & (-1 - lTemp);
							}
						}
					}
					GUILayout.EndVertical();
					GUILayout.EndHorizontal();

					if (m_CalculateSize == true && Event.current.type == EventType.Repaint)
					{	
						m_CalculateSize = false;
						Rect lRect = GUILayoutUtility.GetLastRect();
						m_ScrollViewRect.height = lRect.yMax + 4;
					}
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
				GUI.EndScrollView();
			break;
			// The Search tab draws nothing below the toolbar.
			case 2:
			break;
		}
	}

	/// <summary>
	/// Receives every message while registered, as well as direct calls from the static wrappers.
	/// Page tags are found by substring, so "[Net]" anywhere in the text counts, and several tags
	/// set several bits. With pages {"AI","Net"}, "[Net] lost" gets mask 4 and an untagged message
	/// gets 1.
	/// </summary>
	private void UnityLogCallback (String condition, String stackTrace, LogType type)
	{
		if (m_State != eBehaviors.Off)
		{
			int lPage = 0;

			if (condition.Contains("["))
			{
				for (m_tCount = 0;m_tCount < m_PageList.Count; m_tCount++)
				{
					if (condition.Contains(string.Format("[{0}]",m_PageList[m_tCount])))
					{
						lPage = lPage | (1 << (m_tCount + 1));
					}
				}
			}
			if (lPage == 0)
			{
				lPage = 1;
			}
			
			m_ConsoleLog.Add(new ConsoleLog(condition, stackTrace, type, lPage));
			// In a player build the oldest entry is removed once the count passes m_MaxLogs. With
			// 500, the 501st entry removes the first, which brings the count back to 500.
			if (!Application.isEditor && m_ConsoleLog.Count > m_MaxLogs)
			{
				m_ConsoleLog.RemoveAt(0);
			}
		}
	}

	#endregion

	#region System Info

	/// <summary>
	/// Full-screen information view. DoTitleBar resets the toolbar, so it opens on the Unity tab.
	/// </summary>
	private void Init_System ()
	{
		m_UpdateScreen = null;
		m_DrawScreen = Draw_System;
		m_ScrollPos = Vector2.zero;
		m_WindowRect = new Rect(0, 0, m_ScreenWidth, m_ScreenHeight );
		DoTitleBar();
	}

	/// <summary>
	/// Tab 0 shows application and Unity details, tab 1 the OS and device hardware, and tab 2 the
	/// display, graphics and audio values. The labels are rebuilt on every draw.
	/// </summary>
	private void Draw_System (int windowID)
	{
		GUILayout.Box(m_SelsaVanVersion, GUILayout.Height(30));
		if (GUI.Button(m_ExitRect, "X"))
		{
			Init_Menu();
		}		
		m_ToolbarIndex = GUILayout.Toolbar(m_ToolbarIndex, m_SystemToolbarLabels);
		if (GUI.changed)
		{
			m_CalculateSize = true;
		}
		m_ScrollPos = GUILayout.BeginScrollView(m_ScrollPos);
		GUILayout.BeginHorizontal();
		GUILayout.Space(10);
		GUILayout.BeginVertical();
		switch (m_ToolbarIndex)
		{
			case 0:
				GUILayout.Label(string.Format("Data Path : {0}",Application.dataPath));
				GUILayout.Label(string.Format("Unity Version : {0}",Application.unityVersion));
				GUILayout.Label(string.Format("Platform Name : {0}",Application.platform.ToString()));		
				GUILayout.Label(string.Format("Unity Quality Level : {0}",QualitySettings.names[QualitySettings.GetQualityLevel()]));		
				GUILayout.Label(string.Format("Streamed Bytes : {0}",Application.streamedBytes));		
				GUILayout.Label(string.Format("System Language : {0}",Application.systemLanguage));		
			break;
			case 1:
				GUILayout.Label(string.Format("Device Model : {0}",SystemInfo.deviceModel));		
				GUILayout.Label(string.Format("Device Name : {0}",SystemInfo.deviceName));		
				GUILayout.Label(string.Format("Device Type : {0}",SystemInfo.deviceType));		
				GUILayout.Label(string.Format("Device Unique Identifier : {0}",SystemInfo.deviceUniqueIdentifier));		
				GUILayout.Label(string.Format("OS : {0}",SystemInfo.operatingSystem));		
				GUILayout.Label(string.Format("System Memory Size : {0}",SystemInfo.systemMemorySize));		
				GUILayout.Label(string.Format("Processor Type : {0}",SystemInfo.processorType));		
				GUILayout.Label(string.Format("Processor Count : {0}",SystemInfo.processorCount));
				GUILayout.Label(string.Format("Target Frame Rate : {0}",Application.targetFrameRate));			
			break;
			case 2:
				GUILayout.Label(string.Format("Resolution : {0} x {1} @ {2}",Screen.currentResolution.width,Screen.currentResolution.height,Screen.currentResolution.refreshRate));		
				GUILayout.Label(string.Format("Display : {0} x {1}",Screen.width,Screen.height));		
				GUILayout.Label(string.Format("DPI {0}", Screen.dpi.ToString()));		
				GUILayout.Label(string.Format("Orientation {0}",Screen.orientation.ToString()));
				GUILayout.Label(string.Format("Graphics Memory Size : {0}",SystemInfo.graphicsMemorySize));		
				GUILayout.Label(string.Format("Shader Level : {0}",SystemInfo.graphicsShaderLevel));		
				GUILayout.Label(string.Format("Fillrate : {0}",SystemInfo.graphicsPixelFillrate));		
				GUILayout.Label(string.Format("Render Textures : {0}",SystemInfo.supportsRenderTextures));		
				GUILayout.Label(string.Format("Shadows : {0}",SystemInfo.supportsShadows));		
				GUILayout.Label(string.Format("Image Effects : {0}",SystemInfo.supportsImageEffects));		
				GUILayout.Label(string.Format("Vertex Programs : {0}",SystemInfo.supportsVertexPrograms));		
				GUILayout.Label(string.Format("Speaker Mode : {0}",AudioSettings.speakerMode));		
			break;
		}	
		GUILayout.EndVertical();
		GUILayout.Space(10);
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
	}

	#endregion

	#region Application

	/// <summary>
	/// Opens a full-screen window that holds only the header and the X button.
	/// </summary>
	private void Init_Application ()
	{
		m_UpdateScreen = null;
		m_DrawScreen = Draw_Application;
		m_ScrollPos = Vector2.zero;
		m_WindowRect = new Rect(0, 0, m_ScreenWidth, m_ScreenHeight );
		DoTitleBar();
	}

	private void Draw_Application (int windowID)
	{
		GUILayout.Box(m_SelsaVanVersion, GUILayout.Height(30));
		if (GUI.Button(m_ExitRect, "X"))
		{
			Init_Menu();
		}
	}

	#endregion
	
	#region Hierarchy

	/// <summary>
	/// Uses a window 75% of the virtual screen. The selection list is seeded with one null entry so
	/// index 0, the expanded root, always exists before HierarchyRefresh writes to it.
	/// </summary>
	private void Init_Hierarchy ()
	{
		m_UpdateScreen = null;
		m_DrawScreen = Draw_Hierarchy;
		m_WindowRect = new Rect(0, 0, m_ScreenWidth*0.75f, m_ScreenHeight*0.75f );
		DoTitleBar();
		m_HierarchySelection = new List<Transform>(8);
		m_HierarchySelection.Add(null);
		HierarchyRefresh();
	}

	/// <summary>
	/// Shows the details of the last clicked transform, then the roots. Ticking a root replaces
	/// index 0, so only one root is expanded at a time, and unticking it collapses that root.
	/// </summary>
	private void Draw_Hierarchy (int windowID)
	{
		GUILayout.Box(m_SelsaVanVersion, GUILayout.Height(30));
		if (GUI.Button(m_ExitRect, "X"))
		{
			Init_Menu();
		}
		
		if (GUILayout.Button("Refresh"))
		{
			HierarchyRefresh();
		}

		HierarchyDisplayTransform(m_SelectedTransfrom);
		GUILayout.Box("","Line",GUILayout.Height(2));
		m_ScrollPos = GUILayout.BeginScrollView(m_ScrollPos);

		for (m_tCount = 0; m_tCount < m_RootTransformList.Count; m_tCount++)
		{
			if (m_HierarchySelection[0] == m_RootTransformList[m_tCount])
			{
				m_tNoData = GUILayout.Toggle(true, m_RootTransformList[m_tCount].name,GUILayout.Height(32));
				if (m_tNoData == false)
				{
					m_HierarchySelection[0] = null;
				}
				else
				{
					if (m_RootTransformList[m_tCount].childCount > 0)
					{
						Draw_Children(m_HierarchySelection[0],1);
					}
				}
			}
			else
			{
				m_tNoData = GUILayout.Toggle(false, m_RootTransformList[m_tCount].name,GUILayout.Height(32));
				if (m_tNoData)
				{
					m_HierarchySelection[0] = m_RootTransformList[m_tCount];
					m_SelectedTransfrom = m_HierarchySelection[0]; 
				}
			}
		}
		GUILayout.EndScrollView();
		GUI.DragWindow();
	}

	/// <summary>
	/// Indents 20 units per level. Each child is compared with the selection entry at its own
	/// depth. A new pick at a depth not reached before is appended; otherwise it replaces that
	/// depth's entry. Deeper entries stay in the list but show expanded only when they are children
	/// of the path drawn above them.
	/// </summary>
	private void Draw_Children(Transform lRoot, int lLevel)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Space(20);
		GUILayout.BeginVertical();

		for (int i = 0; i < lRoot.childCount; i++)
		{
			Transform lChild = lRoot.GetChild(i);
			if (lChild != null)
			{
				if (lLevel<m_HierarchySelection.Count && m_HierarchySelection[lLevel] == lChild)
				{
					if (GUILayout.Toggle(true, lChild.name,GUILayout.Height(32)) == false)
					{
						m_HierarchySelection[lLevel] = null;
					}
					else
					{
						Draw_Children(m_HierarchySelection[lLevel],lLevel+1);
					}
				}
				else
				{
					if (GUILayout.Toggle(false, lChild.name,GUILayout.Height(32)))
					{
						if (lLevel>=m_HierarchySelection.Count)
						{
							m_HierarchySelection.Add(lChild);
						}
						else
						{
							m_HierarchySelection[lLevel] = lChild;
						}
						m_SelectedTransfrom = lChild; 
					}
				}
			}
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Shows local values only, with rotation as Euler angles.
	/// </summary>
	private void HierarchyDisplayTransform(Transform lTransform)
	{
		if (lTransform != null)
		{
			GUILayout.Label(string.Format("GameObject: {0}", lTransform.name));
			GUILayout.Label(string.Format("  localPosition {0}", lTransform.localPosition.ToString()));	
			GUILayout.Label(string.Format("  localRotation {0}", lTransform.localRotation.eulerAngles.ToString()));	
			GUILayout.Label(string.Format("  localScale    {0}", lTransform.localScale.ToString()));				
		}
	}

	/// <summary>
	/// Keeps only transforms without a parent as roots, and clears the current selection. It writes
	/// to m_HierarchySelection[0], so Init_Hierarchy must create that list first.
	/// </summary>
	private void HierarchyRefresh()
	{
		m_ScrollPos = Vector2.zero;
		m_HierarchySelection[0] = null;
		m_SelectedTransfrom = null;
		
		Transform[] lTransformList = (Transform[])GameObject.FindObjectsOfType(typeof(Transform));
		m_RootTransformList = new List<Transform>();
		for (int i = 0; i < lTransformList.Length;i++)
		{
			if (lTransformList[i].parent == null)
			{
				m_RootTransformList.Add(lTransformList[i]);
			}
		}
	}

	#endregion

	#region Helpers

	private string m_fpsCurrentString="";
	private string m_fpsMinString="";
	private string m_fpsMaxString="";
	private string m_fpsAverageString="";
	/// <summary>
	/// The minimum starts at 100, so it shows 100 until a one-second sample below 100 arrives.
	/// </summary>
	private float m_MinFPS = 100;
	private float m_MaxFPS;
	private float m_FPSCount;
	private float m_FPSTotal;
	private int m_Frames;
	private float m_Timeleft;
	private string m_MemString1="";
	private string m_MemString2="";
	private string m_GameTimeString="";
	private string m_GameTimeString2="";

	/// <summary>
	/// A width of 260 and a height of 0 make the first Repaint size the window and center it.
	/// Update_HelperStart runs first and Update_HelperFinish last, so every feature update sees the
	/// full accumulated m_Timeleft before a second is taken off. += on the null m_DrawSubScreen
	/// starts a new chain.
	/// </summary>
	private void Init_Helpers()
	{
		m_CalculateSize = true;
		m_WindowRect.width = 260;
		m_WindowRect.height = 0;
		DoTitleBar();
		
		m_UpdateScreen = Update_HelperStart;
		m_DrawScreen = Draw_Helpers;
		m_DrawSubScreen = null;
		
		m_fpsCurrentString="";
		m_fpsMinString="";
		m_fpsMaxString="";
		m_fpsAverageString="";
		m_MinFPS = 100;
		m_MaxFPS = 0;
		m_Timeleft = 0;
		m_Frames = 0;
		m_FPSTotal = 0;
		m_FPSCount = 0;
		
		if (m_FPS)
		{
			m_UpdateScreen += Update_HelperFPS;
			m_DrawSubScreen += Draw_HelpersFPS;
		}
		
		if (m_TimeControls)
		{
			m_DrawSubScreen += Draw_HelpersTimeControls;
		}
		
		if (m_GameTime)
		{
			m_UpdateScreen += Update_HelpersGameTime;
			m_DrawSubScreen += Draw_HelpersGameTime;
		}
		
		if (m_Memory)
		{
			m_UpdateScreen += Update_HelperMemory;
			m_DrawSubScreen += Draw_HelpersMemory;
		}
		
		if (m_Position)
		{
			m_DrawSubScreen += Draw_HelpersPosition;
		}
		
		if (m_Timer)
		{
			m_DrawSubScreen += Draw_HelpersTimers;
		}
		
		if (m_Custom)
		{
			m_DrawSubScreen += Draw_HelpersCustom;
		}
		
		m_UpdateScreen += Update_HelperFinish;
	}

	/// <summary>
	/// Uses unscaled time, so FPS readings ignore the pause and speed controls.
	/// </summary>
	private void Update_HelperStart ()
	{
		m_Frames++;
		m_Timeleft += Time.unscaledDeltaTime;
	}

	private void Update_HelperFinish ()
	{
		Update_HelperEnd();
	}

	/// <summary>
	/// Subtracts one second and keeps the remainder, so 1.02 becomes 0.02 and the next sample
	/// includes that carry-over.
	/// </summary>
	private Boolean Update_HelperEnd ()
	{
		if (m_Timeleft >= 1)
		{
			m_Timeleft--;
			return true;
		}
		return false;
	}

	/// <summary>
	/// m_DrawSubScreen is invoked without a null check. The X button sets the Helper tab after
	/// Init_Menu, because DoTitleBar inside Init_Menu resets the index to 0.
	/// </summary>
	private void Draw_Helpers(int windowID)
	{
		GUILayout.Box(m_SelsaVanVersion, GUILayout.Height(30));
		if (GUI.Button(m_ExitRect, "X"))
		{
			Init_Menu();
			m_ToolbarIndex = 1;
		}
		
		m_DrawSubScreen();
		
		if (m_CalculateSize == true && Event.current.type == EventType.Repaint)
		{	
			m_CalculateSize = false;
			Rect lRect = GUILayoutUtility.GetLastRect();
			if (m_WindowRect.height == 0)
			{
				m_WindowRect.height = lRect.yMax + 4;
				m_WindowRect.y = (m_ScreenHeight - m_WindowRect.height) / 2;
			}
			else
			{
				m_WindowRect.height = lRect.yMax + 4;
			}
		}		
		GUI.DragWindow();
	}

	/// <summary>
	/// Frames divided by elapsed time: 61 frames over 1.016 seconds gives 60.0. The average covers
	/// every sample since the panel opened, and the frame count restarts after each sample.
	/// </summary>
	private void Update_HelperFPS ()
	{
		if (m_Timeleft >= 1)
		{
			float lCurrentFPS = m_Frames/m_Timeleft;
			if (lCurrentFPS < m_MinFPS)
			{
				m_MinFPS = lCurrentFPS;
			}
			if (lCurrentFPS > m_MaxFPS)
			{
				m_MaxFPS = lCurrentFPS;
			}
			
			m_FPSCount++;
			m_FPSTotal += lCurrentFPS;
			
			m_fpsCurrentString = string.Format("{0}", lCurrentFPS.ToString("f1"));
			m_fpsMinString = string.Format("{0}", m_MinFPS.ToString("f1"));
			m_fpsMaxString = string.Format("{0}", m_MaxFPS.ToString("f1"));
			m_fpsAverageString = string.Format("{0}", (m_FPSTotal / m_FPSCount).ToString("f1"));
			m_Frames = 0;
		}
	}
	
	/// <summary>
	/// Shows the current value, then the minimum in red, the average in yellow and the maximum in
	/// green, and restores the color afterwards.
	/// </summary>
	private void Draw_HelpersFPS ()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(m_fpsCurrentString);
		GUI.color = Color.red;
		GUILayout.Label(m_fpsMinString);
		GUI.color = Color.yellow;
		GUILayout.Label(m_fpsAverageString);
		GUI.color = Color.green;
		GUILayout.Label(m_fpsMaxString);
		GUILayout.EndHorizontal();
		GUI.color = Color.white;
	}

	/// <summary>
	/// Countdown for the "&gt;I" step button. It drops by one on every window draw pass, not once
	/// per frame, and IMGUI runs at least a layout and a repaint pass each frame, so 4 passes cover
	/// about two frames before the game pauses.
	/// </summary>
	private int m_TimeStep = 0;
	private void Draw_HelpersTimeControls ()
	{
		if (m_TimeStep>0)
		{
			m_TimeStep--;
			if (m_TimeStep == 0)
			{
				Time.timeScale = 0;
			}
		}
		GUILayout.BeginHorizontal();
		// Shows the time scale as a whole percentage; 0.5 shows as 50.
		GUILayout.Label(string.Format("{0}", ((int)(100.0f * Time.timeScale)).ToString()),GUILayout.Width(32));
		if (GUILayout.Button("<",GUILayout.Width(32),GUILayout.Height(32)))
		{
			Time.timeScale = 0.015f;//smallest step 
		}
		if (GUILayout.Button(">",GUILayout.Width(30),GUILayout.Height(32)))
		{
			Time.timeScale = 1;
		}
		if (GUILayout.Button("II",GUILayout.Width(30),GUILayout.Height(32)))
		{
			Time.timeScale = 0;
		}
		if (GUILayout.Button(">I",GUILayout.Width(30),GUILayout.Height(32)))
		{
			m_TimeStep = 4;
			Time.timeScale = 1;
		}
		if (GUILayout.Button("x2",GUILayout.Width(30),GUILayout.Height(32)))
		{
			Time.timeScale = 2;
		}
		if (GUILayout.Button("x4",GUILayout.Width(30),GUILayout.Height(32)))
		{
			Time.timeScale = 4;
		}
		if (GUILayout.Button("x8",GUILayout.Width(30),GUILayout.Height(32)))
		{
			Time.timeScale = 8;
		}
		GUILayout.EndHorizontal();
		Time.timeScale = GUILayout.HorizontalSlider(Time.timeScale,0.0f,2.0f);
	}

	/// <summary>
	/// Reference point for the lap button. Before the first press it is 0, so the button shows
	/// seconds since startup; it refreshes once per second.
	/// </summary>
	private float m_GameDateTime = 0;
	private void Update_HelpersGameTime ()
	{
		if (m_Timeleft >= 1)
		{
			m_GameTimeString = string.Format("Boot:{0}",Time.realtimeSinceStartup.ToString("f2"));
			m_GameTimeString2 = (Time.realtimeSinceStartup-m_GameDateTime).ToString("f2");
		}
	}

	private void Draw_HelpersGameTime()
	{
		GUILayout.Box("","Line",GUILayout.Height(2));
		GUILayout.BeginHorizontal();
		GUILayout.Label(m_GameTimeString);
		if (GUILayout.Button(m_GameTimeString2,GUILayout.Width(100),GUILayout.Height(32)))
		{
			m_GameDateTime = Time.realtimeSinceStartup;
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Divides bytes by 1.048576e6 to get MiB. 52428800 bytes shows as 50.00.
	/// </summary>
	private void Update_HelperMemory()
	{
		if (m_Timeleft >= 1)
		{
			m_MemString1 = string.Format("Mono: {0}/{1}", ((float)Profiler.GetMonoUsedSize()/1.048576e+6f).ToString("f2"), 
			                            ((float)(Profiler.GetMonoHeapSize())/1.048576e+6f).ToString("f2"));
			m_MemString2 = string.Format("Total: {0}/{1}", ((float)Profiler.GetTotalAllocatedMemory()/ 1.048576e+6f).ToString("f2"), 
			                            ((float)(Profiler.GetTotalReservedMemory())/1.048576e+6f).ToString("f2"));
		}
	}
	
	private void Draw_HelpersMemory()
	{
		GUILayout.Box("","Line",GUILayout.Height(2));
		GUILayout.Label(m_MemString1);
		GUILayout.Label(m_MemString2);
	}

	/// <summary>
	/// Input.mousePosition has a bottom-left origin. Subtracting y from m_ScreenHeight gives a
	/// top-left origin: with a height of 600 and a mouse y of 100, TOP shows Y 500. CENTER offsets
	/// both axes by half the screen size.
	/// </summary>
	private void Draw_HelpersPosition()
	{
		GUILayout.Box("","Line",GUILayout.Height(2));
		GUILayout.Label(string.Format("TOP: X:{0} Y:{1}",Input.mousePosition.x, m_ScreenHeight-Input.mousePosition.y));		
		GUILayout.Label(string.Format("CENTER: X:{0} Y:{1}", Input.mousePosition.x-(m_ScreenWidth/2), m_ScreenHeight-Input.mousePosition.y-(m_ScreenHeight/2)));
		GUILayout.Label(string.Format("TOUCHES: {0}", Input.touchCount.ToString()));
		GUILayout.Label(string.Format("ACC: X:{0} Y:{1}",Input.acceleration.x.ToString("f2"),Input.acceleration.y.ToString("f2")));
	}
	
	/// <summary>
	/// Only timers that have completed a start and end pair show up, labelled by their slot index.
	/// </summary>
	private void Draw_HelpersTimers()
	{
		GUILayout.Box("","Line",GUILayout.Height(2));

		m_tNoData = true;
		if (m_CodeTimer != null)
		{
			for (m_tCount = 0;m_tCount < m_CodeTimer.Count;m_tCount++)
			{
				if (m_CodeTimer[m_tCount].m_DisplayString!="")
				{
					GUILayout.Label("T"+m_tCount.ToString()+":"+m_CodeTimer[m_tCount].m_DisplayString);
					m_tNoData = false;
				}			
			}
		}
		if (m_tNoData)
		{
			GUILayout.Label("~ NO CODE TIMERS ~");
		}
	}

	/// <summary>
	/// Only non-empty text slots show, labelled by their slot index.
	/// </summary>
	private void Draw_HelpersCustom()
	{
		GUILayout.Box("","Line",GUILayout.Height(2));

		m_tNoData = true;
		if (m_CustomText != null)
		{
			for (m_tCount = 0;m_tCount < m_CustomText.Count;m_tCount++)
			{
				if (string.IsNullOrEmpty(m_CustomText[m_tCount]) == false)
				{
					GUILayout.Label("C"+m_tCount.ToString()+":"+m_CustomText[m_tCount]);
					m_tNoData = false;
				}			
			}
		}
		if (m_tNoData)
		{
			GUILayout.Label("~ NO CUSTOM TEXT ~");
		}
	}

	#endregion

	#region External Methods
	
	/// <summary>
	/// Creates five timers on first use. Indices 0 to 4 are recorded, and 5 or higher is ignored.
	/// </summary>
	protected void _StartTimer (int lTimerIndex)
	{
		if (m_CodeTimer == null)
		{
			m_CodeTimer = new List<CodeTimer>();
			for (m_tCount = 0;m_tCount < 5;m_tCount++)
			{
				m_CodeTimer.Add(new CodeTimer());
			}
		}
		if (lTimerIndex<m_CodeTimer.Count)
		{
			m_CodeTimer[lTimerIndex].m_Time = Time.realtimeSinceStartup;
			m_CodeTimer[lTimerIndex].m_TimerStarted = true;
		}
	}
	
	protected void _EndTimer (int lTimerIndex)
	{
		if (m_CodeTimer != null && lTimerIndex<m_CodeTimer.Count)
		{
			if (m_CodeTimer[lTimerIndex].m_TimerStarted)
			{
				// Elapsed time in milliseconds with six decimals: 0.0025 seconds shows as
				// "2.500000". Ending a timer that was not started leaves its previous reading.
				m_CodeTimer[lTimerIndex].m_DisplayString = ((Time.realtimeSinceStartup - m_CodeTimer[lTimerIndex].m_Time)*1000).ToString("f6");
				m_CodeTimer[lTimerIndex].m_TimerStarted = false;
			}
		}
	}
	
	/// <summary>
	/// Six slots, created on first use. An out-of-range index stores nothing yet returns 0, the
	/// same value as a real write to slot 0.
	/// </summary>
	protected int _CustomText (int lIndex, String lText)
	{
		if (m_CustomText == null)
		{
			m_CustomText = new List<String>{"", "", "", "", "", ""};
		}
		if (lIndex<m_CustomText.Count)
		{
			m_CustomText[lIndex] = lText;
			return lIndex;
		}
		return 0;
	}

	/// <summary>
	/// Sixteen slots. With -1 the loop keeps the last free match, so the highest free index is
	/// chosen: 15 when all are empty. If no slot is free, the index stays -1, nothing is stored and
	/// -1 is returned. An explicit index overwrites whatever that slot held.
	/// </summary>
	protected int _AddFunction (int lIndex,String lName, CustomFunctionCallback lCallback)
	{
		if (m_CustomFunctions == null)
		{
			m_CustomFunctions = new List<CustomFunction>();
			for (m_tCount = 0;m_tCount < 16;m_tCount++)
			{
				m_CustomFunctions.Add(new CustomFunction());
			}
		}
		if (lIndex == -1)
		{
			for (m_tCount = 0;m_tCount < 16;m_tCount++)
			{
				if (m_CustomFunctions[m_tCount].m_Callback == null)
				{
					lIndex = m_tCount;
				}
			}
		}
		if (lIndex != -1 && lIndex<m_CustomFunctions.Count)
		{
			m_CustomFunctions[lIndex].m_DisplayName = lName;
			m_CustomFunctions[lIndex].m_Callback = lCallback;
		}
		return lIndex;
	}
	
	/// <summary>
	/// Clearing the name hides the slot, and clearing the callback makes it free again for
	/// automatic picking.
	/// </summary>
	protected void _RemoveFunction (int lIndex)
	{
		if (m_CustomFunctions != null && lIndex<m_CustomFunctions.Count)
		{
			m_CustomFunctions[lIndex].m_DisplayName = "";
			m_CustomFunctions[lIndex].m_Callback = null;
		}
	}

	/// <summary>
	/// Same slot rules as _AddFunction; the initial state is also stored and shown at once.
	/// </summary>
	protected int _AddToggle (int lIndex, String lName, Boolean lState, CustomToggleCallback lCallback)
	{
		if (m_CustomToggles == null)
		{
			m_CustomToggles = new List<CustomToggles>();
			for (m_tCount = 0;m_tCount < 16;m_tCount++)
			{
				m_CustomToggles.Add(new CustomToggles());
			}
		}
		if (lIndex == -1)
		{
			for (m_tCount = 0;m_tCount < 16;m_tCount++)
			{
				if (m_CustomToggles[m_tCount].m_Callback == null)
				{
					lIndex = m_tCount;
				}
			}
		}
		if (lIndex != -1 && lIndex<m_CustomToggles.Count)
		{
			m_CustomToggles[lIndex].m_DisplayName = lName;
			m_CustomToggles[lIndex].m_State = lState;
			m_CustomToggles[lIndex].m_Callback = lCallback;
		}
		return lIndex;
	}
	
	protected void _RemoveToggle (int lIndex)
	{
		if (m_CustomToggles != null && lIndex<m_CustomToggles.Count)
		{
			m_CustomToggles[lIndex].m_DisplayName = "";
			m_CustomToggles[lIndex].m_Callback = null;
		}
	}

	/// <summary>
	/// A slot is free when its name is empty. Callers should keep the returned index, because each
	/// -1 call names a new slot (15, then 14). With the same index and text, a stored 0.7
	/// overwrites a passed 0.5. Different text makes the slot take the caller's value.
	/// </summary>
	public int _CustomVariable (int lIndex, String lText, ref float lValue, float lMin, float lMax)
	{
		if (m_CustomVariables == null)
		{
			m_CustomVariables = new List<CustomVariables>();
			for (m_tCount = 0;m_tCount < 16;m_tCount++)
			{
				m_CustomVariables.Add(new CustomVariables());
			}
		}
		if (lIndex == -1)
		{
			for (m_tCount = 0;m_tCount < 16;m_tCount++)
			{
				if (string.IsNullOrEmpty(m_CustomVariables[m_tCount].m_DisplayName))
				{
					lIndex = m_tCount;
				}
			}
		}
		if (lIndex != -1 && lIndex<m_CustomVariables.Count)
		{
			if (m_CustomVariables[lIndex].m_DisplayName == lText)
			{
				lValue = m_CustomVariables[lIndex].m_Value;
			}
			m_CustomVariables[lIndex].m_DisplayName = lText;
			m_CustomVariables[lIndex].m_Min = lMin;
			m_CustomVariables[lIndex].m_Max = lMax;
			m_CustomVariables[lIndex].m_Value = lValue;
		}
		return lIndex;
	}
	
	/// <summary>
	/// Acts only while the mode is Passive, so On and Off are final. Off drops the timers, custom
	/// text, functions, toggles and log list. The callback stays registered, but UnityLogCallback
	/// returns early when the mode is Off.
	/// </summary>
	private void _State (eBehaviors lState)
	{
		if (m_State == eBehaviors.Passive)
		{
			m_State = lState;
			switch (m_State)
			{
				case eBehaviors.On:
					Init_Inital();
				break;
				case eBehaviors.Off:
					m_CodeTimer = null;
					m_CustomText = null;
					m_CustomFunctions = null;
					m_CustomToggles = null;
					m_ConsoleLog = null;
				break;
			}
		}
	}

	#endregion
	
	/// <summary>
	/// Base width used for scaling: screens wider than this get a uniform scale of width divided by
	/// base. At 1920x1080 with 700 the scale is about 2.743, giving a virtual 700x393. Narrower
	/// screens use scale 1.
	/// </summary>
	private int m_ScreenScaleWidth = 700;
	private Vector3 m_tScale = Vector3.one;
	private void ScreenMatrix ()
	{
		if (Screen.width > m_ScreenScaleWidth)
		{
			m_tScale = new Vector3((float)Screen.width / (float)m_ScreenScaleWidth,(float)Screen.width / (float)m_ScreenScaleWidth,1);
			m_ScreenWidth = (int)(Screen.width/m_tScale.x);
			m_ScreenHeight = (int)(Screen.height/m_tScale.y);
		}
		else
		{
			m_tScale = Vector3.one;
			m_ScreenWidth = Screen.width;
			m_ScreenHeight = Screen.height;
		}		
		m_tMatrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, m_tScale);
	}

	
	/// <summary>
	/// Places the 40x30 exit button at the window's top-right corner and resets both toolbar
	/// indices, so every screen opens on its first tab.
	/// </summary>
	private void DoTitleBar()
	{
		m_TitleRect.x = 0;
		m_TitleRect.y = 0;
		m_TitleRect.width = m_WindowRect.width;
		m_TitleRect.height = 30;

		m_ExitRect.x = m_WindowRect.width-40;
		m_ExitRect.y = 0;
		m_ExitRect.width = 40;
		m_ExitRect.height = 30;

		m_ToolbarIndex = 0;
		m_SubToolbarIndex = 0;
	}
}
