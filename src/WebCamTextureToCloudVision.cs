using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClockStone;


/// <summary>
/// Captures the centre of the first camera's feed, sends it as a JPEG to Cloud Vision text
/// detection, and stores the first annotation's description in lastScannedText.
/// </summary>
public class WebCamTextureToCloudVision : MonoBehaviour
{
	/// <summary>
	/// Logging is created with DebugTypes.None, so the logging.Log calls in this class are expected
	/// to print nothing unless that type is changed.
	/// </summary>
	DebugLogging logging = new DebugLogging(DebugLogging.DebugTypes.None, "[GOOGLECLOUDVISION]");

	#region Editor	Serialized Variables
	[Header("Cloud Vision Setup")]
	[SerializeField]
	string url = "https://vision.googleapis.com/v1/images:annotate?key=";

	[SerializeField]
	private string apiKey = string.Empty;

	[SerializeField]
	private int maxResults = 10;
	
    [Header("Texture/s")]
    [SerializeField]
    Material mainTargetMaterial;
    [SerializeField]
    UnityEngine.UI.Image[] targetImages;
    [SerializeField]
    TextMeshProUGUI textMesh;

    [SerializeField]
    bool isPortrait;
    
    public string lastScannedText { get; private set; }

    /// <summary>
    /// Multiplies the texture scale on _ScreenTex, so 0.75 shows three quarters of the feed in each
    /// axis.
    /// </summary>
    [SerializeField]
    float webCamTextureScale = 0.75f;

    [Header("Capture Area (% of screen)")]
    [Range(0.01f, 1f)]
    [SerializeField]
    float captureScreenAreaWidth = 0.4f;

    [Range(0.01f, 1f)]
    [SerializeField]
    float captureScreenAreaHeight = 0.4f;

	#endregion

	#region JSON Data Structures
	private WebCamTexture webcamTexture;
    private Texture2D texture2D;
    private Material cameraMaterial;

    private Dictionary<string, string> headers;

    // Helper class used to send images to Google Cloud Vision API
    [System.Serializable]
	public class AnnotateImageRequests
	{
		public List<AnnotateImageRequest> requests;
	}

	// Helper class used to send images to Google Cloud Vision API
	[System.Serializable]
	public class AnnotateImageRequest
	{
		public Image				   image;
		public List<Feature>			features;
	}

	// Helper class used to create images for Google Cloud Vision API
	[System.Serializable]
	public class Image
	{
		public string content;
	}

	// Helper class used to create features for Google Cloud Vision API
	[System.Serializable]
	public class Feature
	{
		public string type;
		public int	maxResults;
	}

	// Dummy class to access the Bounding Polygon in the text annotations
	[System.Serializable]
	public class BoundingPoly
	{
		public List<Vertex> vertices;
	}

	// Dummy class to access the Vertex in the Bounding Polygon
	[System.Serializable]
	public class Vertex
	{
		public float x;
		public float y;
	}

	// Helper classes to access JSON results from Google Cloud Vision API
	[System.Serializable]
	public class AnnotationTextResponses
	{
		public List<TextAnnotations> responses;
	}

	[System.Serializable]
	public class TextAnnotations
	{
		public List<TextAnnotation> textAnnotations;
	}

	[System.Serializable]
	public class TextAnnotation
	{
		public string locale;
		public string description;
		public BoundingPoly boundingPoly;
	}
    #endregion
    // Start is called before the first frame update
    void Start()
    {
        this.headers = new Dictionary<string, string>();
        // Cloud Vision expects a JSON body, so every request carries this header.
        headers.Add("Content-Type", "application/json; charset=UTF-8" );

        if ( string.IsNullOrEmpty( apiKey ) )
			Debug.LogError( "API Key not set! Please set in in the Inspector." );
        
        WebCamDevice[] devices = WebCamTexture.devices;


            for (int i = 0; i < devices.Length; i++)
            logging.Log(devices[i].name);
        
        if 
            (devices.Length > 0) 
        {
            // Only the first reported camera device is used, whatever the platform lists first.
            webcamTexture = new WebCamTexture(devices[0].name);
            // The shared material is copied so setting the camera texture and scale does not alter
            // the asset used elsewhere.
            if (cameraMaterial == null)
            {
                cameraMaterial = new Material(mainTargetMaterial);
                for (int i = 0; i < targetImages.Length; i++)
                    targetImages[i].material = cameraMaterial;
            }

            cameraMaterial.SetTexture("_ScreenTex", webcamTexture);
            Vector2 scale = new Vector2(1f, 1f);

            if (webcamTexture.videoVerticallyMirrored)
                scale.x *= -1f;
            scale *= webCamTextureScale;
            cameraMaterial.SetTextureScale("_ScreenTex", scale);
                
            if (isPortrait) 
            {
                cameraMaterial.SetFloat("_Rotate90", 2);
            }

            webcamTexture.Play();
        }
    }

    private void OnEnable()
    {
        if (webcamTexture != null) 
            webcamTexture.Play();
        // Start background music
        if(ClockStone.SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            BGMusicManager.SetMusic(BGMusicManager.Music.CameraScanning);
    }

    private void OnDisable()
    {
        if (webcamTexture != null)
            webcamTexture.Stop();
        // Start background music
        if (!GameMaster.ApplicationQuitting && ClockStone.SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            BGMusicManager.SetMusic(BGMusicManager.Music.CodeScanScreen);
    }
    
    /// <summary>
    /// Guards against overlapping requests; it is set only after pixels are read in Capture, so two
    /// calls in the same frame can both start.
    /// </summary>
    bool isScanning = false;
    public void CaptureNow(Action _scanCompleteCallback)
    {
        if (!isScanning)
        {
            if (webcamTexture == null)
            {
                Debug.LogWarning("CodeScanning 'webcamTexture' not initialized.");
                // The callback is still invoked so callers waiting on completion are never left
                // hanging when no camera exists.
                _scanCompleteCallback?.Invoke();
                return;
            }
            StartCoroutine(Capture(_scanCompleteCallback));
        }
    }

    private void Update()
    {
        // Until the camera delivers real frames WebCamTexture reports a tiny placeholder size, so
        // aspect updates are skipped below 100 pixels wide.
        if (webcamTexture == null || webcamTexture.width < 100)
            return;
        float ratio = (float)webcamTexture.width / (float)webcamTexture.height;
        if (isPortrait)
        {
            // If portrait, our texture is flipped and we need to inverse the aspect ratio
            ratio = 0.7f / ratio;
        }
        cameraMaterial.SetFloat("_AspectRatio", ratio);
    }

    IEnumerator Capture(Action _scanCompleteCallback)
	{
		if ( apiKey == null)
        {
            Debug.LogError("Cannot scan, API Key not set! Please set in in the Inspector.");
            yield return null;
        }
		
		// Set to a busy text first
		textMesh.text = "Scanning...";

        Vector2 camTextureSize = new Vector2(webcamTexture.width, webcamTexture.height);
        Vector2 captureArea = new Vector2(camTextureSize.x * captureScreenAreaWidth, camTextureSize.y * captureScreenAreaHeight);
        // Centres the crop: with 1280x720 and 0.4 areas, the rect is x=384, y=216, w=512, h=288.
        RectInt pixelRect = new RectInt(
            (int)((camTextureSize.x - captureArea.x) * 0.5f), // X
            (int)((camTextureSize.y - captureArea.y) * 0.5f), // Y
            (int)captureArea.x, // W
            (int)captureArea.y); // H

        logging.Log("camTextureSize = " + camTextureSize + "\ncaptureArea = " + captureArea + "\npixelRect = " + pixelRect);

        Color[] pixels = webcamTexture.GetPixels(pixelRect.x, pixelRect.y, pixelRect.width, pixelRect.height);
        
        if (pixels.Length == 0)
            yield return null;

        // The texture is reused across scans and only recreated when the crop size changes.
        if (texture2D == null || pixelRect.width != texture2D.width || pixelRect.height != texture2D.height)
        {
            texture2D = new Texture2D(pixelRect.width, pixelRect.height, TextureFormat.RGBA32, false);
        }

        isScanning = true;
        texture2D.SetPixels(pixels);

        // JPEG keeps the base64 body far smaller than raw pixels for the upload.
        byte[] jpg = texture2D.EncodeToJPG();
        string base64 = System.Convert.ToBase64String(jpg);

        // Create HTTP post request with URL from Google Cloud Vision
        AnnotateImageRequests requests = new AnnotateImageRequests();
        requests.requests = new List<AnnotateImageRequest>();

        // Add new AnnotateImageRequest to request list
        AnnotateImageRequest request = new AnnotateImageRequest();
        request.image = new Image();
        // Assign the image content (base64)
        request.image.content = base64;
        request.features = new List<Feature>();

        // Create Text detection type
        Feature feature = new Feature();
        feature.type = "TEXT_DETECTION";
		feature.maxResults = maxResults;

        // Add Text detection to be sent
        request.features.Add(feature);

        // Assign request to request list
        requests.requests.Add(request);

        // Convert requests to JSON, but don't prettyprint it
        string jsonData = JsonUtility.ToJson(requests, false);

		if ( jsonData != string.Empty )
		{
			// Create post request
			string url = this.url + apiKey;
			// Encoding.Default is platform dependent; the JSON here is mostly ASCII base64, which
			// encodes the same either way.
			byte[] postData = System.Text.Encoding.Default.GetBytes( jsonData );
			
			logging.Log( $"Sending WWW request:\nurl='{this.url}'\njsonData = '{jsonData}'\nheaders.keys.Count='{headers.Keys.Count}'" );
			WWW www = new WWW( url, postData, headers );
			
			// Wait until post request is returned
			yield return www;

            // Parse returned response to display to user
            if (string.IsNullOrEmpty(www.error))
            {
                logging.Log("DETECTED! text: " + www.text);
                // JsonUtility fills only fields matching the response classes above; unknown
                // fields are ignored.
                Sample_OnAnnotateTextResponses(JsonUtility.FromJson<AnnotationTextResponses>(www.text));
            }
            else
            {
                string error = "Error: '" + www.error + "'\nDetails = '" + www.text + "'";
                // Response headers are appended to the on-screen error to aid diagnosis on device.
                foreach (string key in www.responseHeaders.Keys)
                    error += "\nKey: '" + key + "', Value: '" + www.responseHeaders[key] + "'";
                logging.Log(error);
                textMesh.text = error;
            }

            www.Dispose();
		}

        // Set flag to off
        isScanning = false;
        _scanCompleteCallback?.Invoke();
    }

	void Sample_OnAnnotateTextResponses( AnnotationTextResponses textResponse )
	{		
		// Log response for debugging purposes
		logging.Log( $"textResponse.responses = '{textResponse.responses}'" );
		if ( textResponse.responses != null )
		{
			logging.Log( $"textResponse.responses.Length = {textResponse.responses.Count}" );
			if ( textResponse.responses.Count > 0 )
			{
				logging.Log( $"textRespone.responses[0].textAnnotations.Length = { textResponse.responses[0].textAnnotations.Count }" );
				// The first annotation in a text-detection response holds the full detected text,
				// so only it is used.
				if ( textResponse.responses[0].textAnnotations.Count > 0 )
				{
					logging.Log( $"Setting text to '{ textResponse.responses[0].textAnnotations[0].description }" );

                    FinaliseResults(textResponse.responses[0].textAnnotations[0].description);
                    // In this example, output the first matched description
                    textMesh.text = textResponse.responses[0].textAnnotations[0].description;
                    
                    return;
				}
			}
		}
		
		textMesh.text = "[NO TEXT DETECTED]";
        // A null result marks a scan that found no text, distinct from an empty string.
        FinaliseResults(null);
    }

    void FinaliseResults(string _data)
    {
        lastScannedText = _data;
    }
}
