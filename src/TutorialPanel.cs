/*
 * Plays the tutorial hint animations. There are four swipe arrows, each driven by a pair of alpha
 * and position tweens, and a device image that tilts. Each ShowSwipe method resets and enables its
 * pair, and the matching On*TweenComplete resets and disables it again. The Show*Tilt methods set
 * a target angle and a turn direction, and Update then turns the image toward that angle while
 * m_TiltActive is set. HideTilt sends the image back to neutral while fading it out, and the
 * fade's completion hides the image and stops the tilting.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPanel : MonoBehaviour 
{
	[SerializeField] private TweenAlpha 			m_LArrowTweenInOut;
	[SerializeField] private TweenPosition 			m_LArrowTweenPos;
	[SerializeField] private TweenAlpha 			m_RArrowTweenInOut;
	[SerializeField] private TweenPosition 			m_RArrowTweenPos;
	[SerializeField] private TweenAlpha 			m_UArrowTweenInOut;
	[SerializeField] private TweenPosition 			m_UArrowTweenPos;
	[SerializeField] private TweenAlpha 			m_DArrowTweenInOut;
	[SerializeField] private TweenPosition 			m_DArrowTweenPos;
	
    [SerializeField] private UITexture              m_DeviceTilty;
    
    private TweenAlpha                              m_TiltTweenInOut;
    private Transform                               m_TiltyTrans;
    /// <summary>
    /// Target z angle in degrees; 340 is the same as -20.
    /// </summary>
    private float                                   targetTiltRotation;
    /// <summary>
    /// The turn direction is set by the caller and is not recomputed in Update.
    /// </summary>
    private bool                                    goLeft;
    private bool m_TiltActive;
	
    void Awake()
    {
        m_TiltyTrans = m_DeviceTilty.transform;
        m_TiltTweenInOut = m_DeviceTilty.GetComponent<TweenAlpha>( );
	}


    void Update()
    {
        if( m_TiltActive )
        {
            // DeltaAngle handles the wrap at 360: at z 345 with target 340 it gives 5, outside the
            // 0.1 band, so the image turns. Each step is a fixed 1 degree per frame and is not
            // scaled by time, so the speed follows the frame rate.
            if( !_CloseEnough( Mathf.DeltaAngle( targetTiltRotation, m_TiltyTrans.rotation.eulerAngles.z ), 0.0f, 0.1f ) )
            {
                if( goLeft )
                {
                    m_TiltyTrans.Rotate( new Vector3( 0.0f, 0.0f, 1.0f ) );
                }
                else
                {
                    m_TiltyTrans.Rotate( new Vector3( 0.0f, 0.0f, -1.0f ) );
                }
            }
        }
    }
	
	public void ShowNeutralTilt( )
	{
		m_TiltActive = true;
		
        if( !m_DeviceTilty.gameObject.activeInHierarchy )
        {
            m_DeviceTilty.gameObject.SetActive( true );
        }
        targetTiltRotation = 0.0f;
        // Direction is chosen from the current angle, so the picture turns the short way back to 0.
        goLeft = Mathf.DeltaAngle( 0.0f, m_TiltyTrans.rotation.eulerAngles.z ) < 0.0f;
    }

    public void ShowRightTilt( )
	{
		m_TiltActive = true;
		
        if( !m_DeviceTilty.gameObject.activeInHierarchy )
        {
            m_DeviceTilty.gameObject.SetActive( true );
        }
        // A right tilt turns the z angle negative, from 0 through 359 down to 340.
        targetTiltRotation = 340.0f;
        goLeft = false;
    }
    
    public void ShowLeftTilt( )
	{
		m_TiltActive = true;
		
        if( !m_DeviceTilty.gameObject.activeInHierarchy )
        {
            m_DeviceTilty.gameObject.SetActive( true );
        }
        // A left tilt turns the z angle positive, up to 20.
        targetTiltRotation = 20.0f;
        goLeft = true;
    }

    public void HideTilt( )
	{
        ShowNeutralTilt( );
        
        // Replaces any existing finish callbacks so that only _TiltOutComplete runs when the
        // reverse fade ends.
        m_TiltTweenInOut.onFinished = new List<EventDelegate> { new EventDelegate( _TiltOutComplete ) };
        m_TiltTweenInOut.PlayReverse( );
    }
    
    void _TiltOutComplete( )
    {
		m_TiltActive = false;
        m_DeviceTilty.gameObject.SetActive( false );
        // Clears the callback so a later forward play of the tween does not hide the image again.
        m_TiltTweenInOut.onFinished = null;
    }

	public void ShowSwipeLeft( )
	{
		// Resetting before enabling makes a repeated hint start from the first frame.
		m_LArrowTweenInOut.ResetToBeginning( );
		m_LArrowTweenPos.ResetToBeginning( );
		
		m_LArrowTweenInOut.enabled 	= true;
		m_LArrowTweenPos.enabled 	= true;
	}
	
	public void OnLArrowTweenComplete( )
	{
		// Resetting before disabling leaves the arrow in its start state, ready for the next
		// ShowSwipeLeft.
		m_LArrowTweenInOut.ResetToBeginning( );
		m_LArrowTweenPos.ResetToBeginning( );
		
		m_LArrowTweenInOut.enabled 	= false;
		m_LArrowTweenPos.enabled 	= false;
	}
	
	public void ShowSwipeRight( )
	{
		m_RArrowTweenInOut.ResetToBeginning( );
		m_RArrowTweenPos.ResetToBeginning( );
		
		m_RArrowTweenInOut.enabled 	= true;
		m_RArrowTweenPos.enabled 	= true;
	}
	
	public void OnRArrowTweenComplete( )
	{
		m_RArrowTweenInOut.ResetToBeginning( );
		m_RArrowTweenPos.ResetToBeginning( );
		
		m_RArrowTweenInOut.enabled 	= false;
		m_RArrowTweenPos.enabled 	= false;
	}
	
	public void ShowSwipeUp( )
	{
		m_UArrowTweenInOut.ResetToBeginning( );
		m_UArrowTweenPos.ResetToBeginning( );
		
		m_UArrowTweenInOut.enabled 	= true;
		m_UArrowTweenPos.enabled 	= true;
	}
	
	public void OnUArrowTweenComplete( )
	{
		m_UArrowTweenInOut.ResetToBeginning( );
		m_UArrowTweenPos.ResetToBeginning( );
		
		m_UArrowTweenInOut.enabled 	= false;
		m_UArrowTweenPos.enabled 	= false;
	}
	
	public void ShowSwipeDown( )
	{
		m_DArrowTweenInOut.ResetToBeginning( );
		m_DArrowTweenPos.ResetToBeginning( );
		
		m_DArrowTweenInOut.enabled 	= true;
		m_DArrowTweenPos.enabled 	= true;
	}
	
	public void OnDArrowTweenComplete( )
	{
		m_DArrowTweenInOut.ResetToBeginning( );
		m_DArrowTweenPos.ResetToBeginning( );
		
		m_DArrowTweenInOut.enabled 	= false;
		m_DArrowTweenPos.enabled 	= false;
	}
    
    /// <summary>
    /// The bounds are strict, so with a tolerance of 0.1 a value of exactly 0.1 is not close
    /// enough.
    /// </summary>
    bool _CloseEnough( float val, float ideal, float tolerance )
    {
        return ( val > ideal - tolerance && val < ideal + tolerance );
    }
}
