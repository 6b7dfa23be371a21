/*
 * Fills one leaderboard row as either a score row (name, score, player highlight and a downloaded
 * profile picture) or a heading row with only a name. Start reads the mode once, so InitAsScore or
 * InitAsHeading must run before it. A score row then waits for a picture URL and downloads it with
 * WWW into a texture the row owns, which OnDisable and OnDestroy release.
 */
using UnityEngine;
using System.Collections;
using System;

public class LeaderboardItem : SelectableListItem
{

    [Header( "- Leaderboard Specific -" )]
    [SerializeField]
    private GameObject m_PlayerHighlight;
    [SerializeField]
    private GameObject m_HeadingHighlight;
    [SerializeField]
    private UITexture m_ProfilePicture;
    [SerializeField]
    private UILabel m_NameLabel;
    [SerializeField]
    private UILabel m_ScoreLabel;

    /// <summary>
    /// Set by the Init methods and read once in Start to decide whether to fetch a picture.
    /// </summary>
    bool m_IsScore;
    string m_ProfileURL;

    /// <summary>
    /// m_LoadedProfilePic is the texture on screen, and m_TempTexture is the downloaded one, kept
    /// only until its pixels have been copied.
    /// </summary>
    Texture2D m_LoadedProfilePic;
    Texture2D m_TempTexture;
    /// <summary>
    /// Kept so that OnDestroy can dispose a download that is still running.
    /// </summary>
    WWW m_ImageRequest;

    public void InitAsScore( string lName, string lScore, bool lIsPlayer, string lPictureUrl )
    {
        m_NameLabel.text = lName;
        m_ScoreLabel.text = lScore;
        m_PlayerHighlight.SetActive( lIsPlayer );
        m_HeadingHighlight.SetActive( false );
        m_ProfileURL = lPictureUrl;

        m_IsScore = true;
    }

    public void InitAsHeading( string lName )
    {
        m_NameLabel.text = lName;
        m_HeadingHighlight.SetActive( true );

        m_ProfilePicture.gameObject.SetActive( false );
        m_ScoreLabel.gameObject.SetActive( false );

        m_IsScore = false;
    }

    void OnDisable()
    {
        // The texture is detached from the widget before it is destroyed, so the widget is not
        // left pointing at a destroyed texture.
        m_ProfilePicture.mainTexture = null;
        DestroyImmediate( m_LoadedProfilePic );
    }

    void OnDestroy()
    {
        if( m_ImageRequest != null )
        {
            m_ImageRequest.Dispose();
            m_ImageRequest = null;
        }
        if( m_TempTexture != null )
        {
            DestroyImmediate( m_TempTexture );
            m_TempTexture = null;
        }
    }

    IEnumerator Start()
    {

        if( m_IsScore )
        {

            // We may not have this set when this object is live, wait for it to be ready.
            while( string.IsNullOrEmpty( m_ProfileURL ) )
            {
                yield return null;
            }

            // The completion callback passed here is empty.
            StartCoroutine( LoadSocialNetworkProfilePictureAsync( m_ProfileURL, m_ProfilePicture, () =>
            {
            } ) );
        
        }
    
    }

    IEnumerator LoadSocialNetworkProfilePictureAsync( string url, UITexture texture, Action OnProfilePictureReady = null )
    {
        if( url == null )
        {
            yield break;
        }

        WWW getImageWWW = new WWW( url );
        m_ImageRequest = getImageWWW;
        // Waits until the download finishes.
        yield return getImageWWW;

        if( !string.IsNullOrEmpty( getImageWWW.error ) )
        {
            SelsaVan.Log( "[UI] Error downloading image at url:" + url + "  error: " + getImageWWW.error );
        }
        else
        {
            // The image is copied into a new RGB565 texture of the same size, without mipmaps, one
            // frame later. The downloaded texture is destroyed one frame after the copy is shown.
            m_TempTexture = getImageWWW.textureNonReadable;
            m_TempTexture.name = "www_image_" + url;
            m_LoadedProfilePic = new Texture2D( m_TempTexture.width, m_TempTexture.height, TextureFormat.RGB565, false );
            // wait for one frame before loading the image into the texture
            yield return null;

            m_LoadedProfilePic.name = "ProfilePic_" + url;

            getImageWWW.LoadImageIntoTexture( m_LoadedProfilePic );
            texture.mainTexture = m_LoadedProfilePic;

            // wait one more frame before destroying the texture.
            yield return null;
            
            DestroyImmediate( m_TempTexture );
            m_TempTexture = null;

            if( OnProfilePictureReady != null )
            {
                OnProfilePictureReady();
            }
        }

        // Runs on both success and error, so the request is released either way.
        getImageWWW.Dispose();
        getImageWWW = null;
        m_ImageRequest = null;
    }
}
