/*
 * Picks a full-screen level backdrop for the current zone of twenty levels and fits it to the
 * screen height. A coroutine started in Start waits until the game controller reports a screen
 * height. The placement routine then looks for the image first in bundled resources and then as a
 * jpg under persistent data, calling itself through up to three zone choices. A missing image, or
 * being on a zone's last level, starts an HTTP fetch whose callback writes the jpg to that same
 * persistent path. Each placement ends by setting the level controller's backgroundInited flag.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Ucss;

public class LevelBackgroundInit : MonoBehaviour
{
    public GameObject backgroundSprite;
    /// <summary>
    /// Guards the placement so it runs at most once per instance, even if Init is started again.
    /// </summary>
    private bool inited = false;
    /// <summary>
    /// Set by the first download request and never cleared, so this instance asks for at most one
    /// image; the error and timeout handlers leave it set.
    /// </summary>
    private bool downloadRequested = false;
    /// <summary>
    /// SaveBackground builds its save path from these two fields, so they describe only the latest
    /// request.
    /// </summary>
    private string downloadSourceType;
    private string downloadSourceName;


    void Start() {
        StartCoroutine( Init() );
    }

    private IEnumerator Init() {

        // Polls once per frame because the fitting step divides by screenHeight, and a zero height
        // would make the fitted size infinite.
        do {
            yield return new WaitForEndOfFrame();
        }
        while( GameController.Instance.screenHeight == 0 );

        if( !inited ) {
            inited = true;

            InitPositionsToScreen( 1 );
        }
        
    }

    /// <summary>
    /// attempt: 1 uses the current group, 2 the previous one, 3 group 1.
    /// </summary>
    private void InitPositionsToScreen(int attempt = 1) {

        string device = retinaProAtlasController.realDeviceName;

        // Levels 1–20 give zone 1 and 21–40 give zone 2; level 41 gives 3 (41 / 20 = 2.05, rounded
        // up).
        int zone = Mathf.CeilToInt( GameController.Instance.startLevel / 20f );
        if ( attempt == 2 ) {
            zone -= 1;
        }
        if (attempt == 3) {
            zone = 1;
        }

        // Applied after the attempt adjustment, so zones 32 to 39 reuse images 12, 14 … 26 and
        // zone 40 reuses 8; attempt 2 at zone 33 becomes 32 and then 12.
        switch( zone ) {
            case 32:
                zone = 12;
                break;
            case 33:
                zone = 14;
                break;
            case 34:
                zone = 16;
                break;
            case 35:
                zone = 18;
                break;
            case 36:
                zone = 20;
                break;
            case 37:
                zone = 22;
                break;
            case 38:
                zone = 24;
                break;
            case 39:
                zone = 26;
                break;
            case 40:
                zone = 8;
                break;
        }



        UITexture spr = this.backgroundSprite.GetComponent<UITexture>();

        // The resource path is level_backgrounds/<device>/<zone> with no extension; the
        // persistent-data fallback uses the same layout with a .jpg name.
        Texture2D texture = Resources.Load( "level_backgrounds/" + device+ "/" + zone.ToString() ) as Texture2D;
        string strDataPath = Application.persistentDataPath;
        string fileLoadPath = System.IO.Path.Combine( strDataPath, "level_backgrounds" );
        fileLoadPath = System.IO.Path.Combine( fileLoadPath, device );
        fileLoadPath = System.IO.Path.Combine( fileLoadPath, zone.ToString() + ".jpg" );
        if( texture == null ) {
            UDebug.LogWarning( "Warning. Cannot load level background from resources" );
            if( File.Exists( fileLoadPath ) ) {
                texture = new Texture2D( 256, 256, TextureFormat.DXT1, false );
                WWW www = new WWW( "file://" + fileLoadPath );
                while( !www.isDone ) { }
                texture = www.textureNonReadable;
            }
            else {
                UnityEngine.Debug.LogWarning( "[BackgroundImg] [SetBackground] Error. Cannot load level background from persistent data by link [" + fileLoadPath + "]" );

                // The fetch runs asynchronously, so this call still moves on to the next attempt
                // without a texture; the saved file can only be found by a later placement.
                if( !downloadRequested ) {
                    downloadRequested = true;
                    DownloadLevelBackground( device, zone );
                }
            }
        }

        // Retries with the next fallback group; after the third attempt without a texture the board
        // shows with no backdrop.
        if( texture == null && attempt < 3 ) {
            attempt ++;
            InitPositionsToScreen( attempt );
            return;
        }
        if( texture == null ) {
            GameLevelController.Instance.backgroundInited = true;
            return;
        }

        spr.mainTexture = texture;

        float scale = 1f;

        // Image height over screen height, so dividing both sides by it keeps the aspect ratio
        // while matching the screen height: a 2048x1536 image on a 768-pixel screen gives scale 2
        // and a 1024x768 widget.
        scale = ( (float)spr.mainTexture.height / (float)GameController.Instance.screenHeight );
        

        spr.width = Mathf.RoundToInt( spr.mainTexture.width / scale );
        spr.height = Mathf.RoundToInt( spr.mainTexture.height / scale );

        spr.transform.localScale = Vector3.one;

        // Enlarges by 1/0.85 (about 1.18) for iPad atlases or when the screen's height-to-width
        // ratio is under 1.4, as on a 4:3 screen (1.33).
        if( retinaProAtlasController.realDeviceName == "iPad" || retinaProAtlasController.realDeviceName == "iPad@2x" || (float)Screen.height / (float)Screen.width < 1.4f ) {
            spr.transform.localScale /= 0.85f;
        }

        //download next level background
        int curZone = Mathf.CeilToInt( GameController.Instance.startLevel / 20f );
        // Differs from curZone only when startLevel is a multiple of 20: level 20 gives 1 and 2,
        // level 21 gives 2 and 2. The prefetch uses the raw next zone number, without the
        // remapping above.
        int next = Mathf.CeilToInt( ( GameController.Instance.startLevel + 1f ) / 20f );

        if( next == curZone + 1 ) {

            fileLoadPath = System.IO.Path.Combine( strDataPath, "level_backgrounds" );
            fileLoadPath = System.IO.Path.Combine( fileLoadPath, device );
            fileLoadPath = System.IO.Path.Combine( fileLoadPath, (curZone + 1).ToString() + ".jpg" );

            if( !File.Exists( fileLoadPath ) && !downloadRequested ) {
                downloadRequested = true;
                DownloadLevelBackground( device, curZone + 1 );
            }

        }

        GameLevelController.Instance.backgroundInited = true;

    }

    //// FILE DOWNLOAD
    private void DownloadLevelBackground( string device, int zone ) {

        // Kept in fields because SaveBackground receives only the bytes and a transaction id.
        downloadSourceType = "level_backgrounds";
        downloadSourceName = zone.ToString() + ".jpg";

        // The device name is URL-escaped for the request but used unescaped in the local save
        // path.
        string url = ServerController.Instance.assetPathURL + Config.RESOURCES_PART_URL + "/" + downloadSourceType + "/" + WWW.EscapeURL( device ) + "/";

        string downloadUrl = url + downloadSourceName;
        UDebug.Log( "downloadUrl = " + downloadUrl );

        try {
            // Passes 120 as the timeout value; success goes to SaveBackground, while the error and
            // timeout handlers only log. An exception thrown while starting the request is logged
            // and swallowed.
            object tid = UCSS.HTTP.GetBytes( downloadUrl, new EventHandlerHTTPBytes( SaveBackground ), new EventHandlerServiceError( DownloadBackgroundError ), new EventHandlerServiceTimeOut( DownloadBackgroundTimeout ), 120 );
        }
        catch( System.Exception ex ) {
            UDebug.LogWarning( "Error. Image [" + downloadUrl + "] not downloaded. Error message: " + ex.Message );
        }
    }

    /// <summary>
    /// Creates each folder level only if it is missing, then overwrites any file of that name; the
    /// device is read again from the atlas controller rather than passed in.
    /// </summary>
    private void SaveBackground( byte[] bytes, string transactionId ) {
        UDebug.Log( "downloaded " + bytes.Length + " bytes" );

        string device = retinaProAtlasController.realDeviceName;

        string strDataPath = Application.persistentDataPath;
        string savePath = Path.Combine( strDataPath, downloadSourceType );
        if( !Directory.Exists( savePath ) ) {
            Directory.CreateDirectory( savePath );
        }
        savePath = Path.Combine( savePath, device );
        if( !Directory.Exists( savePath ) ) {
            Directory.CreateDirectory( savePath );
        }
        savePath = Path.Combine( savePath, downloadSourceName );

        UDebug.Log( "Save level background to [" + savePath + "]" );

        File.WriteAllBytes(savePath, bytes);

        // The transaction is released only on this success path.
        UCSS.HTTP.RemoveTransaction( transactionId );
    }

    public void DownloadBackgroundError( string error, string transactionId ) {
        UDebug.LogError( error + " - " + transactionId );
       
    }

    public void DownloadBackgroundTimeout( string transactionId ) {
        UDebug.LogError( "Timeout " + transactionId );
    }
}
