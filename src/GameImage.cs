/*
 * Loads PNG textures for named game images and shares one decoded texture between all images
 * created with the same lookup name. Each GameImage points at a TextureData for its name, which
 * owns the root texture and hands out clamp and repeat variants, copying pixels only when both
 * wrap modes are asked for. An image is read either asynchronously through a pooled
 * ZenmevelAsyncFile slot (StartLoading, then CheckLoad until the read stops) or synchronously
 * (ForceImmediateLoadNotAsync), and then takes its variant from the root in LoadTextureFromRoot.
 * Unloading one image dereferences every image sharing its TextureData and destroys the root,
 * after which any of them can load again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class GameImage : IGameImage {

    /// <summary>
    /// Texture store shared by all GameImages with the same TextureLookupName; the root is set once
    /// and the wrap-mode variants are derived from it on demand.
    /// </summary>
    public class TextureData {
        public string TextureLookupName;
        private Texture2D rootTexture = null;
        private Texture2D clampTexture = null;
        private Texture2D repeatTexture = null;
        public bool IsNullFile = false;
        public bool HasRootTexture { get { return rootTexture != null; } }
        public List<GameImage> ImagesUsingThis = new List<GameImage>();
        /// <summary>
        /// A second call is reported and ignored, so the first decoded texture stays the root; the
        /// load paths check HasRootTexture before decoding to avoid reaching this.
        /// </summary>
        public void SetTexture( Texture2D Texture, string Filename ) {
            if(HasRootTexture) {
                ZenmevelDebugging.TellTheDeveloper("tried to set the same TextureData root texture more than once! " + Filename);
            } else {
                rootTexture = Texture;
            }
        }

        /// <summary>
        /// The first wrap mode requested reuses the root itself and the second gets a pixel copy;
        /// for example GetClamp then GetRepeat leaves clampTexture as the root and makes
        /// repeatTexture a new copy. A root must exist, since the copy reads its size and pixels.
        /// </summary>
        public Texture2D GetRepeat() {
            if(repeatTexture != null) return repeatTexture;

            if(clampTexture == rootTexture) {
                // The copy has no mipmaps and keeps a new texture's default wrap mode, unlike the
                // clamp copy below, which sets Clamp explicitly.
                repeatTexture = new Texture2D(rootTexture.width, rootTexture.height, rootTexture.format, false);
                repeatTexture.SetPixels(rootTexture.GetPixels());
                repeatTexture.Apply();
            } else {
                repeatTexture = rootTexture;
            }
            return repeatTexture;
        }
        public Texture2D GetClamp() {
            if(clampTexture != null) return clampTexture;

            if(repeatTexture == rootTexture) {
                clampTexture = new Texture2D(rootTexture.width, rootTexture.height, rootTexture.format, false);
                clampTexture.wrapMode = TextureWrapMode.Clamp;
                clampTexture.SetPixels(rootTexture.GetPixels());
                clampTexture.Apply();
            } else {
                clampTexture = rootTexture;
            }
            return clampTexture;
        }

        /// <summary>
        /// Copies are destroyed only when they are separate objects from the root, so the root is
        /// destroyed once here; afterwards all three references are null and HasRootTexture is
        /// false.
        /// </summary>
        public void UnloadTextureRaw() {
            if(clampTexture != null && clampTexture != rootTexture)
                UnityEngine.Object.Destroy(clampTexture);
            clampTexture = null;
            if(repeatTexture != null && repeatTexture != rootTexture)
                UnityEngine.Object.Destroy(repeatTexture);
            repeatTexture = null;
            if(rootTexture != null) {
                UnityEngine.Object.Destroy( rootTexture );
                rootTexture = null;
            }
        }
    }

    private static int NextID = 1;
    public static List<GameImage.TextureData> AllGameImageTextureDatas = new List<TextureData>();
    private static List<GameImage> AllGameImages = new List<GameImage>();
    /// <summary>
    /// Cache of clamped images keyed by lookup name, filled by Create; the constructor only reads
    /// these two maps to warn about duplicates.
    /// </summary>
    public static Dictionary<string, GameImage> GameImagesClamp = new Dictionary<string, GameImage>();
    public static Dictionary<string, GameImage> GameImagesRepeat = new Dictionary<string, GameImage>();
    public static List<GameImage> LoadingGameImages = new List<GameImage>();

    public static int LoadedTextureWWWs = 0;
    public static int LoadedTextureWWWErrors = 0;
    public static int LoadedTextureCallCounts = 0;
    public static int NumberOfMissingImages = 0;

    public static bool IsCurrentlyForcingUnloadOfEverything = false;

    #region vars
    public readonly GameImage.TextureData Data;
    public string Filename = "";
    public string TextureLookupName = "";
    private Texture2D texture = null;
    public bool IsQueuedForLoading = false;
    public bool IsHighPriorityLoad = false;
    public bool FailedToLoad = false;
    public bool HasEverFailedToReloadFailedImagePriorToFailedIndex = false;
    public string OtherText = "";
    public bool shouldSkipSortingBasedOnShader = false;//this is used when we have a flat image, so we're not going to bother swapping to a new texture sheet
    public bool shouldInvertSortingBasedOnDrawOrder = false; //this is used when we care about the order of the items which are getting drawn with this texture set in this way.
    public bool isImmuneToOverallRotations = false; //this means that it won't get rotated upside down on our west-siders (and soon on the south-siders) -- should only be for text, which needs to be immediate written
    public bool ExtraData_ValidForUVAnimation = true;  
    public bool ExtraData_RememberToFlipY = false;
    #endregion vars
    
    #region pseudoConstructors        
    public GameImage( string TextureLookupName, bool IsRaw, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer, bool LoadImmediately) {
        if (Game.ForceImmediateLoadOfAllImages) {
            LoadImmediately = true;
        }

        // Collapses a doubled prefix, so "Images/Images/Foo" is looked up as "Images/Foo" and
        // shares data with the single-prefix name.
        if (TextureLookupName.Contains("Images/Images")) TextureLookupName = TextureLookupName.Replace("Images/Images", "Images");

        // Duplicates only produce developer messages; construction continues and the new image
        // shares the existing TextureData found below.
        if (WrapMode == TextureWrapMode.Clamp) {
            if (GameImagesClamp.ContainsKey(TextureLookupName))
                ZenmevelDebugging.TellTheDeveloper("Already loaded " + TextureLookupName + " GameImagesClamp!");
            if(GameImagesRepeat.ContainsKey(TextureLookupName))
                ZenmevelDebugging.TellTheDeveloper("Note on clamped texture " + TextureLookupName + " GameImagesRepeat!");
        } else {
            if (GameImagesRepeat.ContainsKey(TextureLookupName))
                ZenmevelDebugging.TellTheDeveloper("Already loaded " + TextureLookupName + " GameImagesRepeat!");
            if (GameImagesClamp.ContainsKey(TextureLookupName))
                ZenmevelDebugging.TellTheDeveloper("Note on repeated texture " + TextureLookupName + " GameImagesClamp!");
        }

        GameImage.TextureData existingData = null;
        GameImage.TextureData checkedData = null;
        // Linear search: the first TextureData with an equal name is shared, otherwise a new one
        // is registered.
        for(int i = 0; i < AllGameImageTextureDatas.Count; i++) {
            checkedData = AllGameImageTextureDatas[i];
            if(checkedData.TextureLookupName == TextureLookupName) {
                existingData = checkedData;
                break;
            }
        }
        if(existingData != null)
            Data = existingData;
        else {
            Data = new GameImage.TextureData();
            Data.TextureLookupName = TextureLookupName;
            AllGameImageTextureDatas.Add(Data);
        }
        Data.ImagesUsingThis.Add(this);

        // Images loaded up front or needed on the server are skipped by UnloadTexture unless a
        // forced full unload is in progress.
        if (LoadImmediately | ShouldLoadEvenOnServer)
            IsImageNeverToUnload = true;

        // IsRaw means the name already carries its folder; "Foo" non-raw and Create's "Images/Foo"
        // raw both give Images/Foo.png.
        Filename = (IsRaw ? "" : "Images/") + TextureLookupName + ".png";
        this.TextureLookupName = TextureLookupName;
        this.Compression = Compression;
        this.wrapMode = WrapMode;
        this.shouldLoadEvenOnServer = ShouldLoadEvenOnServer;

        id = NextID;
        NextID++;

        
        AllGameImages.Add( this );
        if (LoadImmediately)
            QueueForLoading();
    }
    
    /// <summary>
    /// Wraps a supplied texture with no file behind it: no TextureData is attached, Filename stays
    /// empty, so SetTexture's chat notice is skipped, and the lookup name becomes the id as text. A
    /// null Tex yields the pink placeholder.
    /// </summary>
    public GameImage(Texture2D Tex) {
        this.IsCustomTexture = true;
        SetTexture(Tex);
        
        id = NextID;
        NextID++;
        TextureLookupName = "" + id;
        AllGameImages.Add( this );
    }

    /// <summary>
    /// The clamped image for a name under Images/, for example "TechRaceButton" for
    /// Images/TechRaceButton.png. It does not need Game.Instance, so static fields can use it. It
    /// shares the clamp cache with Game.LoadImage, so the same name gives the same image either
    /// way; the texture loads on first use.
    /// </summary>
    public static GameImage Create( string ImageName ) {
        string textureLookupName = "Images/" + ImageName;
        if ( textureLookupName.Contains( "Images/Images" ) )
            textureLookupName = textureLookupName.Replace( "Images/Images", "Images" );
        if ( GameImagesClamp.ContainsKey( textureLookupName ) )
            return GameImagesClamp[textureLookupName];

        // IsRaw is true because the Images/ prefix was added above; the image enters the clamp
        // cache before any load starts.
        GameImage result = new GameImage( textureLookupName, true, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false, false );
        result.IsHighPriorityLoad = false;
        GameImagesClamp[textureLookupName] = result;
        return result;
    }
    #endregion pseudoConstructors
    
    #region memory counting
    /// <summary>
    /// Each image counts as active or inactive by whether it holds a texture, and independently as
    /// custom or permanent, so active plus inactive equals the list size while the other two
    /// overlap them.
    /// </summary>
    public static void CountImagesInUnmanagedMemory(out int countActive, out int countInactive, out int countCustom, out int countPermanent) {
        countActive = 0;
        countInactive = 0;
        countCustom = 0;
        countPermanent = 0;

        GameImage image;
        for (int i = 0; i < AllGameImages.Count; i++) {
            image = AllGameImages[i];
            if (image.Texture != null)
                countActive++;
            else
                countInactive++;

            if (image.IsCustomTexture)
                countCustom++;

            if (image.IsImageNeverToUnload)
                countPermanent++;
        }
    }
    #endregion memory counting

    /// <summary>
    /// Matches by name, not instance, so a clamp and a repeat image of the same file are not both
    /// queued.
    /// </summary>
    public static bool LoadingGameImagesContains(string Key) {
        GameImage gameImage;
        for(int i = 0; i < LoadingGameImages.Count; i++) {
            gameImage = LoadingGameImages[i];
            if(gameImage.TextureLookupName == Key) return true;
        }

        return false;
    }
    /// <summary>
    /// Skips images that are ready, nameless, failed or known to have no file. With a shared root
    /// already present the matching variant is assigned at once; otherwise the image is queued
    /// unless it, or another image with its name, is already queued.
    /// </summary>
    public void QueueForLoading() {
        if(!this.IsTextureReady && TextureLookupName != "" && !FailedToLoad && !Data.IsNullFile) {
            if (this.IsCurrentlyLoading || IsQueuedForLoading)
                return;

            if(Data.HasRootTexture) {
                SetTexture( WrapMode == TextureWrapMode.Clamp ? Data.GetClamp() : Data.GetRepeat() ); //this does the ForceImmediateLoadNotAsync effectively, as the GetTexture will load it from the Data's root texture
            } else {
                if(LoadingGameImagesContains(this.TextureLookupName))
                    return;
                LoadingGameImages.Add( this );
                IsQueuedForLoading = true;
            }
        }
    }

    public void TryToRepairMissingTexture() {
        CheckIfNeedsToLoad();
    }

    /// <summary>
    /// Starts an async read and returns true once it is underway. It returns false without starting
    /// when a root already exists (CheckLoad copies it instead), when a read is active or was ever
    /// started for this image, or when no slot is free; in that last case a later call can retry.
    /// </summary>
    public bool StartLoading()
    {
        if (Texture == null && TextureLookupName != "" && !Data.IsNullFile)
        {
            if(Data.HasRootTexture) {
                //We have a root texture already, which means that we can get back pretty quickly
                CheckLoad();
                
                return false;
            }

            if (IsCurrentlyLoading)
                return false;
            if (CurrentAsync != null)
                return false;
            if (this.HasEverStartedLoading)
                return false;
            

            CurrentAsync = ZenmevelAsyncFile.GetNextFreeZenmevelAsyncFileOrNull();
            if (CurrentAsync == null)
                return false;

            // Set once a slot is held, so this image starts no second async read until
            // DerefernceTextureInternal clears the flag.
            this.HasEverStartedLoading = true;

            try {

                // Existence is checked on the base file, so a texture pack replacement is used
                // only when the base image also exists.
                System.IO.FileInfo fileInfo = new FileInfo( Configuration.CurrentDirectory + Filename );
                // A missing or empty file marks the shared data as a null file, which stops every
                // image with this name from queuing or loading again.
                if(!fileInfo.Exists || fileInfo.Length <= 0) {
                    Data.IsNullFile = true;
                    FailedToLoad = true;
                    if (CurrentAsync != null)
                        CurrentAsync.Abort();
                    CurrentAsync = null;

                    ZenmevelDebugging.TellTheDeveloper("File " + TextureLookupName + " does not exist!");
                } else {
                    if(Game.HasHadPThreadError) {
                        ZenmevelGUIManager.Instance.AddLocalMessage( "Could not load image '"+TextureLookupName+"' because of pthread_getschedparam error!  Advice: save your game and restart the program asap.", ColorMath.LightRed );
                        Data.IsNullFile = true;
                        if (CurrentAsync != null)
                            CurrentAsync.Abort();
                        CurrentAsync = null;
                    } else {
                        string filePath = Configuration.CurrentDirectory + Filename;

                        // A texture pack overrides the path when its copy exists: Filename
                        // "Images/Foo.png" with pack "Dark" looks for
                        // TexturePacks/Dark/Images/Foo.png under the current directory.
                        if (Game.Instance.GameSettings != null && Game.Instance.GameSettings.CurrentTexturePack != null && Game.Instance.GameSettings.CurrentTexturePack != "") {
                            string texturePackPath = Configuration.CurrentDirectory + "TexturePacks/" + Game.Instance.GameSettings.CurrentTexturePack + "/" + this.Filename;
                            if (System.IO.File.Exists(texturePackPath))
                                filePath = texturePackPath;
                        }
                        
                        // On failure the slot is released and the name is marked a null file, as
                        // for a missing file.
                        if (CurrentAsync.StartLoad(false, filePath)) {
                            LoadedTextureWWWs++;
                        } else {
                            ZenmevelDebugging.TellTheDeveloper("File " + TextureLookupName + " this.CurrentAsync.StartLoad failed");
                            Configuration.WriteToErrorFile( "GameImageErrors.txt", "this.CurrentAsync.StartLoad failed (async: " + CurrentAsync.AsyncIndex + ")", "" );
                            Data.IsNullFile = true;
                            if (CurrentAsync != null)
                                CurrentAsync.Abort();
                            CurrentAsync = null;
                            return false;
                        }
                    }
                }

            } catch(System.Exception e) {
                ZenmevelDebugging.TellTheDeveloper("File " + TextureLookupName + " error: " + e.ToString());
                Configuration.WriteToErrorFile( "GameImageErrors.txt", "StartLoading Error (async: " + CurrentAsync.AsyncIndex + ")", e.ToString() );
                Data.IsNullFile = true;
                if (CurrentAsync != null)
                    CurrentAsync.Abort();
                CurrentAsync = null;
                return false;
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads and decodes the file on the calling thread, aborting any async read first.
    /// HasEverStartedLoading is set so StartLoading will not begin an async read afterwards.
    /// </summary>
    public void ForceImmediateLoadNotAsync() {
        if (CurrentAsync != null)
            CurrentAsync.Abort();
        CurrentAsync = null;

        this.HasEverStartedLoading = true;

        
        string filePath = Configuration.CurrentDirectory + Filename;

        if (Game.Instance.GameSettings != null && Game.Instance.GameSettings.CurrentTexturePack != null && Game.Instance.GameSettings.CurrentTexturePack != "") {
            string texturePackPath = Configuration.CurrentDirectory + "TexturePacks/" + Game.Instance.GameSettings.CurrentTexturePack + "/" + this.Filename;
            if (System.IO.File.Exists(texturePackPath))
                filePath = texturePackPath;
        }

        // A read failure is only logged; the null bytes then take the null-file branch below.
        byte[] fileBytes = null;
        try {
            fileBytes = System.IO.File.ReadAllBytes(filePath);
        } catch (Exception e) {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine(e.ToString(), Verbosity.Displayed);
        }

        Texture2D Tex2D = null;

        if (fileBytes != null) {
            //Texture2D must be created here because only the main thread can access resources within the engine
            if (Texture == null && !Data.IsNullFile && !Data.HasRootTexture)
            {
                LoadedTextureCallCounts++;
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the PNG's own
                // dimensions.
                Tex2D = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                Tex2D.LoadImage(fileBytes);
                if (Tex2D.filterMode != FilterMode.Bilinear)
                    Tex2D.filterMode = FilterMode.Bilinear;
                if (Tex2D.wrapMode != wrapMode)
                    Tex2D.wrapMode = WrapMode;
                Game.Instance.SetGameImageCompression(this.Compression, Tex2D);
                // The decoded texture becomes the shared root, not this image's texture; a root
                // set earlier by another image blocks a second decode above.
                Data.SetTexture( Tex2D, TextureLookupName );
            } else
                ZenmevelDebugging.ZenmevelDebugLog("Irrelevant call to NotAsync " + filePath, Verbosity.Displayed);
        } else {
            LoadedTextureWWWErrors++;
            Data.IsNullFile = true;
            ZenmevelDebugging.ZenmevelDebugLog("Null fileBytes when loading NotAsync " + filePath, Verbosity.Displayed);
        }

        // Runs even when nothing was decoded: if another image had already set the root, this
        // still assigns the matching variant; with no root, Texture is left as it was.
        LoadTextureFromRoot();
    }

    /// <summary>
    /// Finishes an async read by decoding ResultBytes into the shared root, unless a texture or
    /// root already exists, then releases the slot. It does not assign Texture; CheckLoad does that
    /// next through LoadTextureFromRoot.
    /// </summary>
    void FinishLoadTextureFromFileAsync()
    {
        Texture2D Tex2D = null;
        if(CurrentAsync.ResultBytes != null) {
            //Texture2D must be created here because only the main thread can access resources within the engine
            if (Texture == null && !Data.IsNullFile && !Data.HasRootTexture) {
                LoadedTextureCallCounts++;
                Tex2D = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                Tex2D.LoadImage(CurrentAsync.ResultBytes);
                CurrentAsync.ResultBytes = null;

                if(Tex2D.filterMode != FilterMode.Bilinear)
                    Tex2D.filterMode = FilterMode.Bilinear;
                if(Tex2D.wrapMode != wrapMode)
                    Tex2D.wrapMode = WrapMode;
                Game.Instance.SetGameImageCompression( this.Compression, Tex2D );
                Data.SetTexture(Tex2D, TextureLookupName);
            } else
                ZenmevelDebugging.ZenmevelDebugLog("Irrelevant call to CurrentAsync.ResultBytes " + this.TextureLookupName, Verbosity.Displayed);
        } else {
            // No bytes marks the name a null file, so no image with it will try again.
            LoadedTextureWWWErrors++;
            Data.IsNullFile = true;
            ZenmevelDebugging.ZenmevelDebugLog((CurrentAsync != null ? CurrentAsync.AsyncIndex + "" : "??") + ":  Null this.CurrentAsync.ResultBytes when loading " + TextureLookupName, Verbosity.Displayed);
        }

        if (CurrentAsync != null)
            CurrentAsync.Abort();
        CurrentAsync = null;
    }

    #region CurrentAsync.ResultBytes
    public bool IsCurrentlyLoading { get { return CurrentAsync != null; } }
    
    //used for loading
    public ZenmevelAsyncFile CurrentAsync = null;
    public bool HasEverStartedLoading = false;
    #endregion LoadTextureFromFileAsync
    

    public bool IsImmuneToOverallRotations { get { return isImmuneToOverallRotations; } set { isImmuneToOverallRotations = value; } }
    public bool ShouldSkipSortingBasedOnShader {
        get { return shouldSkipSortingBasedOnShader; }
        set { shouldSkipSortingBasedOnShader = value; }
    }
    public bool ShouldInvertSortingBasedOnDrawOrder {
        get { return shouldInvertSortingBasedOnDrawOrder; }
        set { shouldInvertSortingBasedOnDrawOrder = value; }
    }
	
    /// <summary>
    /// Polls a load and reports whether a texture is available. While the read runs it returns
    /// false unless a root already exists; once the read stops it finishes the decode, copies the
    /// matching variant from the root and returns true, or returns false when no root resulted, as
    /// for a null file.
    /// </summary>
    public bool CheckLoad()
    {
        if(Texture != null && CurrentAsync == null) {
            return true;
        } else {
            if(CurrentAsync != null) {
                if (!CurrentAsync.GetIsRunning()) {
                    FinishLoadTextureFromFileAsync();
                    CurrentAsync = null;
                }
            }

            if(Data.HasRootTexture) {
                LoadTextureFromRoot();
                return true;
            } else {
                return false;
            }
        }
    }

    /// <summary>
    /// Picks the clamp or repeat variant by this image's wrap mode and clears the queued flag; does
    /// nothing without a root.
    /// </summary>
    public void LoadTextureFromRoot() { //call only from main thread!
        if(Data.HasRootTexture) {
            
            Texture2D newTexture = null;
            if(this.WrapMode == TextureWrapMode.Clamp)
                newTexture = Data.GetClamp();
            else
                newTexture = Data.GetRepeat();
            SetTexture( newTexture );

            IsQueuedForLoading = false;
        }
    }

    /// <summary>
    /// A null texture marks the image failed and substitutes a hot pink square, DesiredImageSize
    /// wide when at least 2, else 32, so the default -1 gives 32x32. The placeholder makes
    /// IsTextureReady true, while FailedToLoad keeps QueueForLoading and UnloadTexture from
    /// touching it.
    /// </summary>
    void SetTexture(Texture2D OrigTex) { //call only from main thread!
        Texture = OrigTex;

        if (Texture == null) {
            FailedToLoad = true;
            int size = DesiredImageSize >= 2 ? DesiredImageSize : 32;
            if (size <= 2)
                size = 2;
            Texture = ColorMath.CreateColoredTexture(size, size, ColorMath.HotPink, false);
            NumberOfMissingImages++;
            ZenmevelDebugging.ZenmevelDebugLog("Could not load image '" + Filename + "'", Verbosity.Displayed);
        } else {
            FailedToLoad = false;
        }

        // Optional chat notice, skipped during loading screens, at game start and for images with
        // no file name; errors here are logged silently.
        try {
            if (Game.Instance.GameSettings != null &&
                Game.Instance.GameSettings.ShowImagesLoadingDuringGameplayInChatLog &&
                !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame &&
                Game.Instance.RunStatus != RunStatus.GameStart
                &&
                Filename != null
                &&
                Filename != ""
            ) {
                if (Game.Instance.LocalPlayerAccount != null)
                    ZenmevelGUIManager.Instance.AddLocalMessage("Loaded texture:" + Filename, Color.white);
            }
        } catch(Exception e) {
            ZenmevelDebugging.ZenmevelDebugLog(( Filename == null ? "null" : Filename ) + " SetTexture Part 2: " + e, Verbosity.Silent);
        }

        try {
            // Half sizes use a right shift, so an odd width such as 33 gives 16.
            this.ImageWidth = Texture.width;
            this.ImageHalfWidth = this.ImageWidth >> 1;
            this.ImageHeight = Texture.height;
            this.ImageHalfHeight = this.ImageHeight >> 1;
        } catch(Exception e) {
            ZenmevelDebugging.ZenmevelDebugLog("SetTexture Part 3: " + e, Verbosity.Silent);
        }

        if(ImageWidth <= 0) {
            Game.Instance.DebugText = Filename + "   " + Texture.width + "   " + Texture.height + "     " + this.ImageWidth + "    " + this.ImageHeight;
        }
    }

    public int ImageHalfWidth = 0;
    public int ImageWidth = 0;
    public int ImageHalfHeight = 0;
    public int ImageHeight = 0;
    /// <summary>
    /// Side length for the failure placeholder; -1 selects the 32 pixel default.
    /// </summary>
    public int DesiredImageSize = -1;
    public int id = -1;

    public ShaderType PreferredShader = ShaderType.Normal;
    public bool IsCustomTexture = false;
    public CompressionType Compression = CompressionType.None;
    public TextureWrapMode wrapMode = TextureWrapMode.Clamp;
    
    private float textureScale = 1f;
    public bool UseTextureScale { get { return useTextureScale; } }
    /// <summary>
    /// Setting any scale, even 1, turns UseTextureScale on; nothing here turns it off.
    /// </summary>
    public float TextureScale { get { return textureScale; } set { textureScale = value; useTextureScale = true; } }
    private bool useTextureScale = false;

    private bool shouldLoadEvenOnServer = false;
    public bool IsImageNeverToUnload = false;


    /// <summary>
    /// Returns true whenever the texture is not ready, queuing a load only if none is active or
    /// queued; returns false once a texture, including a failure placeholder, is present.
    /// </summary>
    public bool CheckIfNeedsToLoad() {
        if (!IsTextureReady) {
            if (!IsCurrentlyLoading && !IsQueuedForLoading)
                QueueForLoading();
            return true;
        }
        return false;
    }

    public bool IsTextureReady {
        get {
            return Texture != null;
        }
    }

    public int SpriteWidth { get { return ImageWidth; } }
    public int SpriteHalfWidth { get { return ImageHalfWidth; } }
    public int SpriteHeight { get { return ImageHeight; } }
    public int SpriteHalfHeight { get { return ImageHalfHeight; } }
    public string ImageDisplayName { get { return this.TextureLookupName; } }

    public Texture2D GetTexture() {
        return Texture;
    }

    public int ID {
        get {
            return id;
        }
    }

    public TextureWrapMode WrapMode {
        get {
            return wrapMode;
        }
    }

    public static FinalShaderType GetFinalShaderType(ShaderType ShaderType) {
        return Game.Instance.GetFinalShaderType(ShaderType);
    }

    public Material GetMaterial(FinalShaderType ShaderType, bool IsForImmediateDraw) {
        return Game.Instance.GetMaterial(this, ShaderType, IsForImmediateDraw);
    }

    /// <summary>
    /// Returns early for permanent images unless a forced full unload runs, for images with no
    /// texture or name, for images still loading or showing the placeholder, and when no root
    /// exists. Only this image's flags are checked; every image sharing the TextureData is then
    /// dereferenced before the root and its copies are destroyed.
    /// </summary>
    public void UnloadTexture() {
        if (this.IsImageNeverToUnload && !IsCurrentlyForcingUnloadOfEverything)
            return;

        if (Texture == null || TextureLookupName == "")
            return;

        if (IsCurrentlyLoading || FailedToLoad) {
            return;
        }

        if(!Data.HasRootTexture) {
            return;
        }

        for(int i = 0; i < Data.ImagesUsingThis.Count; i++) {
            Data.ImagesUsingThis[i].DerefernceTextureInternal();
        }
        Data.UnloadTextureRaw();
    }

    /// <summary>
    /// Aborts any async read, clears the started and queued flags so the image can load again, and
    /// destroys and drops its texture reference.
    /// </summary>
    void DerefernceTextureInternal() {
        if (CurrentAsync != null) {
            CurrentAsync.Abort();
            CurrentAsync = null;
        }
        this.HasEverStartedLoading = false;
        IsQueuedForLoading = false;
        if (Texture != null) {
            UnityEngine.Object.Destroy(Texture);
            Texture = null;
        }
    }

    public Texture2D Texture {
        get { return texture; }
        set { texture = value; }
    }
}
