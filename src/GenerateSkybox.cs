/*
 * Captures the scene around this object as six cube-face images. Each face is written as a colour
 * JPG and as a grayscale copy with a _wb suffix under Application.dataPath +
 * /Gem/Textures/Skybox/. Generate runs Init, Render and Destory in that order, because Render
 * reads the cameras and render textures that Init creates and Destory frees them afterwards.
 */
using UnityEngine;
using System.IO;

public class GenerateSkybox : MonoBehaviour
{
    private Camera[] m_cameras = new Camera[6];
    private RenderTexture[] m_renderTex = new RenderTexture[6];
    /// <summary>
    /// Rotations for the six face cameras, paired by index with m_fileNames. With a 90-degree field
    /// of view on square 512x512 targets, each camera covers one cube face.
    /// </summary>
    private Vector3[] m_eulers = new Vector3[]
    {
        new Vector3(0f, 0f, 0f),
        new Vector3(0f, 180f, 0f),
        new Vector3(0f, 90f, 0f),
        new Vector3(0f, -90f, 0f),
        new Vector3(-90f, 0f, 0f),
        new Vector3(90f, 0f, 0f)
    };
    private string[] m_fileNames = new string[]
    {
        "skybox_front",
        "skybox_back",
        "skybox_left",
        "skybox_right",
        "skybox_top",
        "skybox_bottom"
    };
    private Cubemap m_cubemap;

    /// <summary>
    /// Builds the six cameras, renders and saves each face twice, then removes the cameras and
    /// their render textures.
    /// </summary>
    public void Generate()
    {
        Init();
        Render();
        Destory();
    }

    private void Init()
    {
        for (int i = 0; i < m_cameras.Length; i++)
        {
            GameObject go = new GameObject();
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = m_eulers[i];
            go.name = m_fileNames[i];

            m_cameras[i] = go.AddComponent<Camera>();
            m_cameras[i].orthographic = false;
            m_cameras[i].nearClipPlane = 0.01f;
            m_cameras[i].fieldOfView = 90;
            m_renderTex[i] = new RenderTexture(512, 512, 24);
            m_cameras[i].targetTexture = m_renderTex[i];
        }
    }

    private void Render()
    {
        for (int i = 0; i < m_cameras.Length; i++)
        {
            m_cameras[i].Render();
            Texture2D tex = TransformToTexture2D(m_cameras[i].targetTexture);
            Texture2D texBW = Desaturate(tex);

            SaveTextureAsJPG(tex, Application.dataPath + "/Gem/Textures/Skybox/" + m_fileNames[i] + ".jpg");
            SaveTextureAsJPG(texBW, Application.dataPath + "/Gem/Textures/Skybox/" + m_fileNames[i] + "_wb.jpg");
            UnityEngine.Object.DestroyImmediate(tex);
            UnityEngine.Object.DestroyImmediate(texBW);
        }
    }

    private void Destory()
    {
        for (int i = 0; i < m_cameras.Length; i++)
        {
            UnityEngine.Object.DestroyImmediate(m_cameras[i].gameObject);
            UnityEngine.Object.DestroyImmediate(m_renderTex[i]);
        }
    }

    private Texture2D TransformToTexture2D(RenderTexture rt)
    {
        if (rt == null)
        {
            return null;
        }

        // ReadPixels copies from the active render texture, so rt is made active for the read and
        // the previous one is restored afterwards.
        RenderTexture preRT = RenderTexture.active;
        RenderTexture.active = rt;

        Texture2D tex = new Texture2D(rt.width, rt.height);
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        tex.Apply();

        RenderTexture.active = preRT;

        return tex;
    }

    private Texture2D Desaturate(Texture2D src)
    {
        if (src == null)
        {
            return null;
        }

        Texture2D tex = new Texture2D(src.width, src.height);

        // Per-pixel GetPixel and SetPixel over 512x512 make 262,144 calls of each per face.
        for (int x = 0; x < src.width; x++)
        {
            for (int y = 0; y < src.height; y++)
            {
                Color oldPixel = src.GetPixel(x, y);
                // The weights sum to 1, so white stays white and pure red (1, 0, 0) becomes gray
                // 0.3. The three-argument Color keeps alpha at 1.
                float newColor = oldPixel.r * 0.3f + oldPixel.g * 0.59f + oldPixel.b * 0.11f;
                tex.SetPixel(x, y, new Color(newColor, newColor, newColor));
            }
        }

        tex.Apply();

        return tex;
    }

    private bool SaveTextureAsJPG(Texture2D tex, string path, bool isOverWrite = true)
    {
        // With the default isOverWrite of true, the saves in Render replace any existing files.
        if (!isOverWrite && File.Exists(path))
        {
            Debug.LogWarning("GenerateSkybox::SaveTextureAsJPG:" + path + " is already exit.");
            return false;
        }

        if (tex == null)
        {
            Debug.LogError("GenerateSkybox::SaveTextureAsJPG:tex is null.");
            return false;
        }

        byte[] bytes = tex.EncodeToJPG();

        // The directory is the path up to its last '/', and it is created when missing so the
        // write does not fail on a first run.
        int index = path.LastIndexOf('/');
        string dirPath = path.Remove(index);
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }

        File.WriteAllBytes(path, bytes);

        return true;
    }

    private void Update()
    {

    }
}
