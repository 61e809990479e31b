/*
 * Loads images stored as TextAsset bytes under Resources and shows them on a SpriteRenderer or a
 * UI Image. Textures go into a static cache, shared by every loader and keyed by resource path,
 * with a reference count. Each cache lookup adds a reference, and RemoveTexture drops one,
 * destroying the texture at zero. A normal loader loads m_Path in Start unless m_NeedCall is set;
 * in that case Refresh starts the load. OnDestroy releases the reference. Splash loaders instead
 * build the controller's sprite lists from text files of names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Cache entry; refCount counts cache lookups not yet matched by RemoveTexture.
/// </summary>
public class ExternalTexture {
    public Texture2D texture;
    public string path;
    public int refCount;
}

public class MyImageLoader : MonoBehaviour {
    public LoaderType m_Type;
    public string m_Path;
    public bool m_NativeSize;

    SpriteRenderer spriteRenderer;
    Image image;

    /// <summary>
    /// Static, so entries outlive any one loader; lookup is a linear search by exact path.
    /// </summary>
    static List<ExternalTexture> m_TextureList = new List<ExternalTexture>();

    /// <summary>
    /// True only after this loader took a reference and assigned its sprite, so the reference is
    /// released once.
    /// </summary>
    private bool m_Loaded;

    public bool m_NeedCall;

    //this field is using for data Splash only
    public bool m_IsSplash;

    /// <summary>
    /// Creates one centred sprite per listed name; each one adds a cache reference.
    /// </summary>
    List<Sprite> LoadListTextureFromTextFile(string textfilePath,string dataPath){
        List<Sprite> listSprite = new List<Sprite>();
        TextAsset txt = (TextAsset)Resources.Load(textfilePath, typeof(TextAsset));
        string content = txt.text;
        
        // Splits on newline only. Trim removes a trailing '\r', so CRLF files still work. Each
        // line that is not blank must name a resource under dataPath.
        string[] pngarray = content.Split ("\n"[0]);

        for (int i = 0; i < pngarray.Length; i++) {
            if (pngarray [i].Trim ().Length == 0) {
                continue;
            }
            Texture2D texture = GetTextureFromCache(dataPath + "/"  + pngarray [i].Trim ());
            Sprite sprite = Sprite.Create (texture, new Rect (0f, 0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
            listSprite.Add (sprite);
        }

        return listSprite;
    }

    void Awake() {
        // Any type other than SPRITE takes the Image component.
        if (m_Type == LoaderType.SPRITE) {
            spriteRenderer = this.GetComponent<SpriteRenderer>();
        } else {
            image = this.GetComponent<Image>();
        }
    }

    void Start() {
        if (m_IsSplash)
            return;
            
        if (!m_NeedCall) {
            if (m_Loaded) {
                this.OnDestroy();
            }
            StartCoroutine(LoadTextureFromBytesFile(m_Path));
        }
       
    }

    public void LoadSplash(){
        if (m_IsSplash) {
            // Depends on MyImageController having set Instance in its own Awake.
            MyImageController.Instance.m_ListSpriteArcade = LoadListTextureFromTextFile ("Textures/Controllers/PathStringArcade", "Textures/Controllers/Arcade");
            MyImageController.Instance.m_ListSpriteModern = LoadListTextureFromTextFile ("Textures/Controllers/PathStringModern", "Textures/Controllers/Modern");
            MyImageController.Instance.m_ListSpriteJoy = LoadListTextureFromTextFile ("Textures/Controllers/PathStringJoy", "Textures/Controllers/Joy");
        }
           
    }

    public void Refresh() {
        if (m_Loaded) {
            this.OnDestroy();
        }
        StartCoroutine(LoadTextureFromBytesFile(m_Path));
    }

    /// <summary>
    /// On a cache hit the count goes up and the texture is shared. On a miss the bytes are decoded
    /// into a new entry with a count of 1. A missing resource returns null and adds no entry.
    /// </summary>
    public Texture2D GetTextureFromCache(string path) {
        for (int i = 0; i < m_TextureList.Count; i++) {
            if (m_TextureList[i].path.Equals(path)) {
                m_TextureList[i].refCount++;
                return m_TextureList[i].texture;
            }
        }

        TextAsset bytes = Resources.Load<TextAsset>(path);

        if (bytes != null) {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            // A 0-by-0 texture is resized by LoadImage to the image's size. Here it serves only to
            // size finalImg and is then destroyed.
            Texture2D texture = new Texture2D(0, 0);
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.LoadImage(bytes.bytes, false);
            if (path.Contains("/")) {
                // Keeps the last path segment, e.g. "Dir/Sub/icon" becomes "icon".
                string[] nameList = path.Split('/');
                texture.name = nameList[nameList.Length - 1];
            }
            else {
                texture.name = path;
            }

            Texture2D finalImg = new Texture2D(texture.width, texture.height);
            finalImg.wrapMode = TextureWrapMode.Clamp;
            finalImg.LoadImage(bytes.bytes);
            finalImg.Apply();
            DestroyImmediate(texture);

            if (path.Contains("/")) {
                string[] nameList = path.Split('/');
                finalImg.name = nameList[nameList.Length - 1];
            }
            else {
                finalImg.name = path;
            }

            ExternalTexture entry = new ExternalTexture();
            entry.texture = finalImg;
            entry.path = path;
            entry.refCount = 1;
            m_TextureList.Add(entry);
            return finalImg;
        }
        return null;
    }

    /// <summary>
    /// Acts on the first entry with a matching path; a path not in the cache does nothing.
    /// </summary>
    public void RemoveTexture(string path) {
        for (int i = 0; i < m_TextureList.Count; i++) {
            if (m_TextureList[i].path.Equals(path)) {
                m_TextureList[i].refCount--;
                if (m_TextureList[i].refCount <= 0) {
                    DestroyImmediate(m_TextureList[i].texture);
                    m_TextureList.RemoveAt(i);
                }
                break;
            }
        }
    }

    public IEnumerator LoadTextureFromBytesFile(string path) {
        var tex = GetTextureFromCache(path);

        while (tex == null) {
            yield return null;
        }

        if (tex != null) {
            // Each load makes a new full-rect sprite with a centred pivot.
            Sprite sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

            if (m_Type == LoaderType.SPRITE) {
                spriteRenderer.sprite = sprite;
            }
            else if (m_Type == LoaderType.IMAGE) {
                image.sprite = sprite;
                if (m_NativeSize) {
                    image.SetNativeSize();
                }
            }
            // Set only after the sprite is assigned, so OnDestroy releases exactly the reference
            // taken above.
            m_Loaded = true;
        }

        yield return null;
    }

    /// <summary>
    /// Start and Refresh also call this to drop the previous reference before loading again. m_Path
    /// must therefore still name the loaded texture when it is released.
    /// </summary>
    public void OnDestroy() {
        // Only a loader that holds the texture lets it go.
        if (m_Loaded) {
            RemoveTexture(m_Path);
        }
        m_Loaded = false;
    }
}
