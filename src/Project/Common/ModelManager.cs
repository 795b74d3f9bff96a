using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// Live2Dモデル管理. The renderer is not rebuilt: a model is a GameObject with an AudioSource,
    /// shown through a "&lt;name&gt;Render" object, and a motion plays for a fixed time.
    /// </summary>
    public static class ModelManager
    {
        private const float MOTION_TIME = 1f;
        private static readonly Dictionary<string, GameObject[]> s_models = new Dictionary<string, GameObject[]>();
        private static float s_motionEndTime;

        public static void Init()
        {
            s_models.Clear();
            s_motionEndTime = 0f;
        }

        /// <summary>
        /// Creates the model and returns its render object (a RawImage named "&lt;name&gt;Render").
        /// </summary>
        public static GameObject LoadAndCreateTexture(string name, string costume, bool isDebug)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (s_models.TryGetValue(name, out GameObject[] loaded))
            {
                return loaded[1];
            }
            GameObject model = new GameObject(name);
            model.AddComponent<AudioSource>();
            GameObject render = new GameObject(name + "Render");
            render.AddComponent<RawImage>();
            s_models[name] = new[] { model, render };
            return render;
        }

        public static GameObject GetLive2DObject(string name)
        {
            return s_models.TryGetValue(name, out GameObject[] m) ? m[0] : null;
        }

        public static AudioSource GetAudioSource(string name)
        {
            GameObject model = GetLive2DObject(name);
            return model != null ? model.GetComponent<AudioSource>() : null;
        }

        /// <summary>
        /// Starts a motion (named like F01W01) on a loaded model; false when either is unknown.
        /// </summary>
        public static bool ChangeAnimation(string name, string motion)
        {
            if (GetLive2DObject(name) == null || !Regex.IsMatch(motion ?? "", @"^F\d{2}[MW]\d{2}$"))
            {
                return false;
            }
            Debug.Log("Live2D " + name + " motion : " + motion);
            s_motionEndTime = Time.time + MOTION_TIME;
            return true;
        }

        public static IEnumerator WaitAnimEnd()
        {
            while (Time.time < s_motionEndTime)
            {
                yield return null;
            }
        }

        public static void AllUnLoadLive2DModel()
        {
            foreach (GameObject[] m in s_models.Values)
            {
                foreach (GameObject obj in m)
                {
                    if (obj != null)
                    {
                        Object.Destroy(obj);
                    }
                }
            }
            Init();
        }
    }
}
