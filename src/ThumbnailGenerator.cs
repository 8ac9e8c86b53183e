using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Substance.Game;

/// <summary>
/// Renders item art through a dedicated camera, optionally runs it through a Substance graph, saves
/// each result as a PNG under persistent data and keeps textures and sprites in static dictionaries
/// keyed by the hash of the thumb ID.
/// </summary>
public class ThumbnailGenerator : MonoBehaviour {
	/// <summary>
	/// Everything needed to pose and frame one thumbnail; thumbID doubles as the file name stem and
	/// the cache key.
	/// </summary>
	public class ThumbnailData 
	{
		public string		thumbID;
		public string		animState;
		public float		animStateNormalizedTime;
		public GameObject	prefab;
		public Vector3		cameraOffsetPosition;
		public Vector3		cameraOffsetEuler;
		public Color		strokeColor;
	}

	public static ThumbnailGenerator	instance = null;
	/// <summary>
	/// Bumping this makes CheckSaveDataVersion report a mismatch on next launch, which forces every
	/// thumbnail to be regenerated instead of loaded.
	/// </summary>
	public const int					ThumbnailGeneratorVersion = 1;
	
	//------------------------------------------------------------------------------------------------
	[ Header( "Thumbnail Render" ) ]
	[ SerializeField ] private Substance.Game.Substance		thumbSubstance     = null;
	[ SerializeField ] private bool							outputRawRender    = false; 
	[ SerializeField ] private Transform					cameraContainer    = null; 
	[ SerializeField ] private Camera						thumbnailCamera    = null;
	[ SerializeField ] private GameObject					lightHierarchy     = null;
	[ SerializeField ] private Transform 					artParent          = null;
	[ SerializeField ] private bool 						debugMode = false;
	
	//------------------------------------------------------------------------------------------------
	public static string 							thumbnailPath     = "SaveData/ThumbnailData/";
	/// <summary>
	/// Keys are thumbID.GetHashCode(), so lookups must hash the exact same string, including any
	/// "_level" suffix.
	/// </summary>
	public static Dictionary<int, Texture2D> 		thumbnailTextures = new Dictionary<int, Texture2D>();
	public static Dictionary<int, Sprite>			thumbnailSprites  = new Dictionary<int, Sprite>();
	/// <summary>
	/// Square edge length in pixels used for the render texture, the readback and the initial
	/// decode buffer.
	/// </summary>
	private static int 								thumbnailSize     = 128;
	private SubstanceGraph				thumbGraphInst		 = null;
	private Texture2D			currentThumbnailTexture	 = null;
	private List<Texture2D>		thumbIutputTextures		 = null;
	private Texture2D 			renderedThumbTex		 = null;
	public  bool				GenerationComplete       = false;
	
	//------------------------------------------------------------------------------------------------
	public static bool CheckSaveDataVersion() {
		// A missing key reads as 0, so a first launch also counts as a version change and
		// regenerates everything.
		var thumbVer = PlayerPrefs.GetInt( "ThumbnailGeneratorVersion" );
		if( thumbVer != ThumbnailGeneratorVersion ) {
			Debug.LogWarning( "Thumbnail Version changed (" + thumbVer + " -> " + ThumbnailGeneratorVersion + "), regenerating all thumbnails!" );
			// The new version is stored before regeneration runs, so an interrupted pass is not
			// repeated as forced on the next launch.
			UpdateDataVersion();
			return true;
		}
		return false;
	}
	//------------------------------------------------------------------------------------------------
	static void UpdateDataVersion() {
		PlayerPrefs.SetInt( "ThumbnailGeneratorVersion", ThumbnailGeneratorVersion );
		PlayerPrefs.Save();
	}

	//------------------------------------------------------------------------------------------------
	// Init - - - - -
	//------------------------------------------------------------------------------------------------
	public void Init(){

		// Only the first caller becomes the instance; static helpers read instance.debugMode, so
		// Init must run before any of them.
		if( instance == null ) {
			instance = this;
		}

		// Only the first graph of the substance is driven.
		thumbGraphInst = thumbSubstance.graphs[0];
		// Fully transparent clear colour so the render keeps an alpha background.
		thumbnailCamera.backgroundColor = new Color( 1f, 1f, 1f, 0f );

		GenerationComplete = false;

		CheckCreateDirectory();
		// Lights stay off except while a capture is in progress.
		lightHierarchy.SetActive( false );

		StartCoroutine( CacheThumbnailTexturesFromDisk() );
	}
	
	//------------------------------------------------------------------------------------------------
	// General - - - - -
	//------------------------------------------------------------------------------------------------
	void CheckCreateDirectory()
	{
		// lets first check to see if the thumbnail directory exists and if it doesnt we need to create it
		var fullPath = Application.persistentDataPath + "/" + thumbnailPath;
		if ( !Directory.Exists( fullPath ) ) {
			Directory.CreateDirectory(fullPath);
		}
	}
	//------------------------------------------------------------------------------------------------
	IEnumerator CacheThumbnailTexturesFromDisk() 
	{
		// Bool to regenerate all thumbnails in the case of a new database version
		var forceThumbRegen = CheckSaveDataVersion();
		
		// Update start message and wait for UI to update
		UIMaster.SpinningBlocker.Show( LocIDs.LoadingMessage_PreparingHatchimals );
		// Gives the blocker one frame to draw before the long loop starts.
		yield return null;
		
		CheckCreateDirectory();

		// Lets iterate all of our placement items to go through and generate thumbnails
		var items = DataLoader.ItemDatabase.GetAllItems();

		// Loop through our items and call our Placement Item Generate function
		// Basically so we dont have to for 500+ items if theyre already generated
		int genCount = 0;
		foreach( ItemData inv in items ) {

			// Items without placement art have no thumbnail and are skipped.
			if( inv.PlacementData == null || string.IsNullOrEmpty( inv.PlacementData.ItemObjectResource ) ) {
				continue;
			}

			// Unload unused resources every 50 generations to minimise max memory usage
			if( genCount % 50 == 0 ) {
				// Runs on the first counted item and then every 50th (counts 0, 50, 100...).
				Resources.UnloadUnusedAssets();
			}
			genCount++;

			
			//------------------------------------------------------------------------------------------------
			// Character thumbnail
			//------------------------------------------------------------------------------------------------
			if( inv.ItemClass == ItemTypes.Character ) {
				var objectPrefab = ResourceManager.GetCharacterArt( inv.PlacementData.ItemObjectResource );
				var thumbData = new ThumbnailData();
				// Characters use the bare item ID with no level suffix, so they are looked up with
				// level -1.
				thumbData.thumbID				= inv.ItemId;
				thumbData.prefab				= PlacementItem.GetArtPrefab( inv, 1 );
				thumbData.cameraOffsetPosition	= objectPrefab.iconCameraOffsetPosition;
				thumbData.cameraOffsetEuler		= objectPrefab.iconCameraOffsetEuler;
				thumbData.strokeColor			= objectPrefab.iconStrokeColor;
				if( !string.IsNullOrEmpty( objectPrefab.iconAnimState ) ) {
					thumbData.animState					= objectPrefab.iconAnimState;
					thumbData.animStateNormalizedTime	= objectPrefab.iconAnimStateNormalizedTime;
				}

				yield return StartCoroutine( CacheThumbnailTextureFromDisk( thumbData, forceThumbRegen ) );

			//------------------------------------------------------------------------------------------------
			// Standard placement item thumbnail
			//------------------------------------------------------------------------------------------------
			} else {
				PlacementItem newItem = ResourceManager.GetPlacementItem( inv.PlacementData.ItemObjectResource );
				var thumbData = new ThumbnailData();

				//------------------------------------------------------------------------------------------------
				// Landscaping thumbnails, is multi upgrade level
				//------------------------------------------------------------------------------------------------
				var house = newItem as PlacementItemLandscapeHouse;
				// Each upgrade mesh gets its own thumbnail "<ItemId>_<i>";
				// upgradeThumbnailCameraOffsets must be at least as long as UpgradeMeshes.
				if( house != null && house.UpgradeMeshes != null && house.UpgradeMeshes.Length > 0 ) {
					for( int i = 0; i < house.UpgradeMeshes.Length; i++ ) {
						// thumbData is reused across iterations; this is fine because each capture
						// finishes before the next yield returns.
						thumbData.thumbID				= inv.ItemId + "_" + i;
						thumbData.prefab				= house.UpgradeMeshes[i];
						thumbData.cameraOffsetPosition	= house.upgradeThumbnailCameraOffsets[i].position;
						thumbData.cameraOffsetEuler		= house.upgradeThumbnailCameraOffsets[i].rotation;
						thumbData.strokeColor			= house.upgradeThumbnailCameraOffsets[i].strokeColor;

						yield return StartCoroutine( CacheThumbnailTextureFromDisk( thumbData, forceThumbRegen ) );
					}
				//------------------------------------------------------------------------------------------------
				// Single level placement thumbnail
				//------------------------------------------------------------------------------------------------
				} else {
					thumbData.thumbID = inv.ItemId;
					// Clothing uses art variant 2, everything else variant 1.
					if( inv.ItemClass == ItemTypes.Clothing ) {
						thumbData.prefab	= PlacementItem.GetArtPrefab( inv, 2 );
					} else {
						thumbData.prefab	= PlacementItem.GetArtPrefab( inv, 1 );
					}
					thumbData.cameraOffsetPosition	= newItem.thumbnailCameraOffset.position;
					thumbData.cameraOffsetEuler		= newItem.thumbnailCameraOffset.rotation;
					thumbData.strokeColor			= newItem.thumbnailCameraOffset.strokeColor;

					yield return StartCoroutine( CacheThumbnailTextureFromDisk( thumbData, forceThumbRegen ) );
				}
			}
		}

		// At the end of the loading, we will clear out old files that shouldnt be in the directory
		ClearUnusedThumbnailTextures();

		// Other code can poll this to know when every thumbnail is cached.
		GenerationComplete = true;
		UIMaster.SpinningBlocker.Hide();
	}

	/// <summary>
	/// Deletes any file in the thumbnail folder whose path does not contain some item's ID as a
	/// substring.
	/// </summary>
	public static void ClearUnusedThumbnailTextures() 
	{
		var fileEntries = Directory.GetFiles( Application.persistentDataPath + "/" + thumbnailPath );
		List<string> toDelete = new List<string>();
		
		bool isValid;
		List<ItemData> items = DataLoader.ItemDatabase.GetAllItems();
		for( int i = 0; i < fileEntries.Length; ++i ) {
			isValid = false;

			// Lets loop through our existing inventory items and check to see if the texture is in there
			for( int j = 0; j < items.Count; ++j ) {				
				// A substring match, so a file is kept if its path contains any item ID, even when
				// a different item's ID is embedded in it.
				if( fileEntries[i].Contains( items[j].ItemId.ToString() ) ) {
					isValid = true;
					break;
				}
			}

			// if not valid we got to delete this file
			if( !isValid ) {
				toDelete.Add( fileEntries[i] );
			}
		}
		
		// Loop again here since we are deleting them
		for( int i = 0; i < toDelete.Count; ++i ) {
			File.Delete( toDelete[i] );
		}
	}

	/// <summary>
	/// Renders and saves, then reloads the PNG from disk so the cached texture and sprite come from
	/// the saved file.
	/// </summary>
	public IEnumerator GenerateThumbnail( ThumbnailData _thumbData, System.Action _onGeneratedTexturesComplete ) 
	{
		yield return StartCoroutine( GenerateThumbnailAsync( _thumbData ) );
		// Not forced here, so this reads the file written by the line before.
		if( File.Exists( GetThumnailPath( _thumbData.thumbID ) ) ) {
			yield return StartCoroutine( CacheThumbnailTextureFromDisk( _thumbData ) );
		}

		if( _onGeneratedTexturesComplete != null ) {
			_onGeneratedTexturesComplete();
		}
	}

	//------------------------------------------------------------------------------------------------
	static void SaveThumbnail( Texture2D _thumbnail, string _thumbID ) 
	{
		// Copies into an uncompressed ARGB32 texture before encoding; the source can be a
		// Substance output.
		var encodedTex = new Texture2D(_thumbnail.width, _thumbnail.height, TextureFormat.ARGB32, false);
		encodedTex.hideFlags = HideFlags.HideAndDontSave;
		encodedTex.SetPixels(0, 0, _thumbnail.width, _thumbnail.height, _thumbnail.GetPixels());
		encodedTex.Apply();

		byte[] bytes = encodedTex.EncodeToPNG();
		Destroy( encodedTex );
		var path = GetThumnailPath( _thumbID );
		File.WriteAllBytes( path, bytes );
	}
	//------------------------------------------------------------------------------------------------
	public static void LoadTextureFromDisk( string _filePath, out Texture2D _loadedTexture ) 
	{
		// Any size works here because LoadImage resizes the texture to the PNG's dimensions.
		Texture2D encodedTex = new Texture2D( thumbnailSize, thumbnailSize, TextureFormat.ARGB32, false );

		// Do we actually have our thumbnail file on disk
		if( File.Exists( _filePath ) ) {
			byte[] FileData = File.ReadAllBytes( _filePath );
			encodedTex.LoadImage( FileData );
			
			// The decoded pixels are copied into a fresh ARGB32 texture flagged HideAndDontSave,
			// and the decode buffer is destroyed below.
			_loadedTexture = new Texture2D(encodedTex.width, encodedTex.height, TextureFormat.ARGB32, false);
			_loadedTexture.hideFlags = HideFlags.HideAndDontSave;
			_loadedTexture.SetPixels(0, 0, encodedTex.width, encodedTex.height, encodedTex.GetPixels());
			_loadedTexture.Apply();
		} else {
			if(instance.debugMode) {
				Debug.LogWarning("Unable to locate texture at path: " + _filePath);
			}
			// A null result tells the caller to generate the thumbnail.
			_loadedTexture = null;
		}
		
		// cant have any memory leaks
		Destroy( encodedTex );
	}
	//------------------------------------------------------------------------------------------------
	public IEnumerator CacheThumbnailTextureFromDisk( ThumbnailData _thumbData, bool _forceThumbRegen = false ) 
	{
		var loadedThumbnailTex = (Texture2D) null;

		// load texture from disk if we are not forcing it to regenerate
		if( !_forceThumbRegen) {
			LoadTextureFromDisk( GetThumnailPath( _thumbData.thumbID ), out loadedThumbnailTex );
		}

		// Check to see either we forced a texture regen or if we couldnt find the textures
		if( loadedThumbnailTex == null ) {
			// If generation fails to write a file, GenerateThumbnail skips the reload, so no
			// texture is cached for this ID.
			yield return StartCoroutine( GenerateThumbnail( _thumbData, null ) );
		} else {
			// Check to see if loaded thumbnail texture is null since it should be returned in the out param
			if( loadedThumbnailTex != null ) {
				// Check to see if dictionary has us
				var texHashID = _thumbData.thumbID.GetHashCode();
				if( !thumbnailTextures.ContainsKey( texHashID ) ) {
					thumbnailTextures.Add( texHashID, loadedThumbnailTex );
				} else {
					// Overwriting the entry replaces any earlier texture for this ID, for example
					// after a forced regeneration.
					thumbnailTextures[ texHashID ] = loadedThumbnailTex;
				}

				// Also cache the sprite texture while we are here
				var newSprite = Sprite.Create( thumbnailTextures[ texHashID ], new Rect(0f,0f, loadedThumbnailTex.width, loadedThumbnailTex.height), new Vector2( 0.5f, 0.5f ), 100f );
				if( !thumbnailSprites.ContainsKey( texHashID ) ) {
					thumbnailSprites.Add( texHashID, newSprite );
				} else {
					thumbnailSprites[ texHashID ] = newSprite;
				}
			}
		}
	}
	//------------------------------------------------------------------------------------------------
	IEnumerator GenerateThumbnailAsync( ThumbnailData _thumbData ) 
	{
		Texture2D generatedThumbnail = null;

		// First instantiate a prefab of the object we are going to grab a thumbnail of
		SpawnAndCaptureThumbnailArt( _thumbData, out generatedThumbnail );

		// Skip the substance pass on thumbnail output
		if( !outputRawRender ) {
			// Set our random seed off here
			thumbGraphInst.SetInputInt("$randomseed", UnityEngine.Random.Range(0, 10000));
			thumbGraphInst.SetInputTexture( "render", generatedThumbnail );

			// Set thumbnail stroke color
			thumbGraphInst.SetInputColor("stroke_inner_color", _thumbData.strokeColor);

			// Cache our substance textures here so we dont get out of sync with our loop
			thumbGraphInst.QueueForRender();

			// Render the SPM
			Substance.Game.Substance.RenderSubstancesSync();

			// Wait a frame before we get the resulting texture
			// Required becuase of texture readback asynchronous nature
			yield return null;
		}

		// Grab our full thumbnail texture
		generatedThumbnail = thumbGraphInst.material.GetTexture("_MainTex") as Texture2D;

		// Store it in runtime memmory so we can query it at any point in the future, as a keyed dictionary
		if( generatedThumbnail != null ) {		
			generatedThumbnail.name = _thumbData.thumbID + "_thumb";
			
			// Save thumbnail to a file for future load times
			SaveThumbnail( generatedThumbnail, _thumbData.thumbID );
		} else {
			// Nothing is saved in this branch, and the caller then skips the reload from disk.
			if(instance.debugMode) {
				Debug.LogError( "Failed to generate thumbnail for " + _thumbData.thumbID );
			}
		}
		yield return null;
	}
	
	//------------------------------------------------------------------------------------------------
	void SpawnAndCaptureThumbnailArt( ThumbnailData _thumbData, out Texture2D _outTex )
	{
		// Check for prefab
		if( _thumbData == null || _thumbData.prefab == null ) {
			throw new UnityException( "Could not spawn prefab for thumbnail '" + _thumbData?.thumbID + "'" );
		}

		// Instantiate art to camera, put it on the thumbnail layer
		GameObject artObj = Instantiate( _thumbData.prefab );
		// Parented without keeping world position so it sits at artParent's origin; the layer
		// restricts the thumbnail camera to this object.
		artObj.transform.SetParent( artParent, false );
		artObj.SetLayerRecursive( "ThumbnailGenerator" );

		// Move cam container to match art properties
		cameraContainer.localPosition = _thumbData.cameraOffsetPosition;
		cameraContainer.rotation = Quaternion.Euler( _thumbData.cameraOffsetEuler );

		// Kill the outline shader for thumbnails
		var renderers = artObj.GetComponentsInChildren<Renderer>( true ); // true forces disabled renderers to be included, this should be always true
		for( int i = 0; i < renderers.Length; i++ ) {
			// The material is accessed per renderer, so only the spawned copy loses its outline,
			// not the shared asset.
			renderers[i].material.SetFloat( "_OutlineVal", 0f );
		}

		// Animate art to desired thumb state
		if( !string.IsNullOrEmpty( _thumbData.animState ) ) {
			var animator = artObj.GetComponentInChildren<Animator>( true );
			// Speed 0 and a zero-length Update freeze the pose at the requested normalized time;
			// the prefab must contain an Animator when animState is set.
			animator.speed = 0f; // update captured velocities?
			animator.Play( _thumbData.animState, 0, _thumbData.animStateNormalizedTime ); // state, layer, normalizedTime
			animator.Update( 0f );
		}

		// Enable lighting container
		lightHierarchy.SetActive( true );
		
		// Render to tex
		RenderThumbnail( out _outTex );

		// Deactivate shit and prepare for destory :)
		lightHierarchy.SetActive( false );
		// Destroy is deferred until the end of the frame, which is harmless here because the
		// pixels have already been read back.
		Destroy( artObj );
	}
	
	//------------------------------------------------------------------------------------------------
	void RenderThumbnail( out Texture2D _outTex )
	{
		// Render the camera
		thumbnailCamera.rect = new Rect(0f, 0f, thumbnailSize, thumbnailSize );

		// Produce the thumbnail
		var thumbnailRenderTex = new RenderTexture( thumbnailSize, thumbnailSize, 32 );
		// ReadPixels reads from the active render texture, so this must stay set until after the
		// readback.
		RenderTexture.active = thumbnailRenderTex;

		thumbnailCamera.aspect = 1f;
		thumbnailCamera.targetTexture = thumbnailRenderTex;
		thumbnailCamera.Render();

		// Convert our render texture to 2d
		_outTex = new Texture2D( thumbnailSize, thumbnailSize, TextureFormat.ARGB32, false );
		// The readback has to happen before targetTexture and active are cleared below.
		_outTex.ReadPixels( new Rect(0, 0, thumbnailSize, thumbnailSize ), 0, 0 );
		_outTex.Apply();

		// Cleanup
		thumbnailCamera.targetTexture = null;
		// The render texture is created and destroyed on every capture.
		Destroy( thumbnailRenderTex );
		RenderTexture.active = null;
	}
	
	//------------------------------------------------------------------------------------------------
	public static string GetThumnailPath( string _thumbID ) 
	{
		// thumbnailPath already ends in "/", so the result contains a double slash, which the file
		// APIs accept.
		return Application.persistentDataPath + "/" + thumbnailPath + "/" + _thumbID + "_thumb.png"; 
	}

	//------------------------------------------------------------------------------------------------
	public static Texture2D GetThumbnailTexture( string _textureKey, int _level ) {
		// if key level is -1, just use textureKey itself
		var key = _level == -1 ? _textureKey : _textureKey + "_" + _level;
		var keyHash = key.GetHashCode();
		if( thumbnailTextures.ContainsKey( keyHash ) ) {
			return  thumbnailTextures[ keyHash ];
		}
		// Debug error inside UI 
		if(instance.debugMode) {
			Debug.LogError( "Missing Thumbnail texture: " + key );
		}
		return null;
	}
	//------------------------------------------------------------------------------------------------
	public static Sprite GetThumbnailSprite( string _textureKey, int _level ) {
		// if key level is -1, just use textureKey itself
		var key = _level == -1 ? _textureKey : _textureKey + "_" + _level;
		var keyHash = key.GetHashCode();
		if( thumbnailSprites.ContainsKey( keyHash ) ) {
			return  thumbnailSprites[ keyHash ];
		}
		// Debug error inside UI 
		if(instance.debugMode) {
			Debug.LogError( "Missing Thumbnail Sprite: " + key );
		}
		return null;
	}
}
