using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// シーン遷移
/// </summary>
public static class SceneChanger
{
    /// <summary>The engine scenes, named as the values.</summary>
    public enum Scene
    {
        Boot,
        Download,
        EnvisionAITalk,
        Home,
        LightningGame,
        PortalModal,
        ResultORG,
        StudyHome,
    }

    public enum TransType
    {
        Base,
        Loading,
        EnvisionTalkStart,
        EnvisionTalkEnd,
    }

    /// <summary>
    /// Loads the scene. Base loads at once; the other types hide the change behind a fade.
    /// </summary>
    public static void LoadScene(Scene scene, TransType transType)
    {
        if (transType == TransType.Base)
        {
            SceneManager.LoadScene(scene.ToString());
            return;
        }
        FadeManager.Run(FadeLoad(scene.ToString()));
    }

    private static IEnumerator FadeLoad(string sceneName)
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
        SceneManager.LoadScene(sceneName);
        // The load takes place at the end of this frame.
        yield return null;
        FadeManager.FadeIn();
    }
}

/// <summary>
/// 画面のフェード。FadeOut で暗転し、FadeIn で戻る
/// </summary>
public class FadeManager : MonoBehaviour
{
    private const float FADE_TIME = 0.3f;

    private static FadeManager s_instance;
    private float m_alpha;      // 0 = clear, 1 = black
    private float m_target;

    private static FadeManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                var obj = new GameObject("FadeManager");
                DontDestroyOnLoad(obj);
                s_instance = obj.AddComponent<FadeManager>();
            }
            return s_instance;
        }
    }

    public static void FadeOut()
    {
        Instance.m_target = 1f;
    }

    public static void FadeIn()
    {
        Instance.m_target = 0f;
    }

    /// <summary>True while a fade is under way.</summary>
    public static bool IsFade()
    {
        return Instance.m_alpha != Instance.m_target;
    }

    /// <summary>Runs a coroutine that outlives scene loads.</summary>
    internal static void Run(IEnumerator routine)
    {
        Instance.StartCoroutine(routine);
    }

    private void Update()
    {
        float step = Time.deltaTime / FADE_TIME;
        m_alpha = m_alpha < m_target ? System.Math.Min(m_alpha + step, m_target) : System.Math.Max(m_alpha - step, m_target);
    }
}
