using System;
using System.Collections.Generic;
using Project.Common;
using UnityEngine;

namespace Project.LightningGame
{
    /// <summary>
    /// 語彙 (ライトニング) の問題データ
    /// </summary>
    public class LightningDataManager : MonoBehaviour
    {
        [Serializable]
        public class Question
        {
            public string english;
            public string japanese;
        }

        [Serializable]
        private class QuestionList
        {
            public List<Question> questions;
        }

        /// <summary>The questions of the selected lesson, filled by Init.</summary>
        public List<Question> isQuestions = new List<Question>();

        /// <summary>
        /// Reads "lightning_questions" from the lesson's bundle org_&lt;teachingMaterialID&gt;_&lt;contentID&gt;.
        /// False when it is missing or holds no question.
        /// </summary>
        public bool Init()
        {
            string bundleName = "org_" + PlayData.Instance.isTeachingMaterialsID + "_" + PlayData.Instance.PlayGameInfo.smallItem.id;
            var bundle = AssetBundleManager.Instance.GetAssetBundle(bundleName);
            var asset = bundle != null ? bundle.LoadAsset("lightning_questions") as TextAsset : null;
            var data = asset != null ? JsonUtility.FromJson<QuestionList>(asset.text) : null;
            if (data == null || data.questions == null || data.questions.Count == 0)
            {
                Debug.LogWarning("ライトニングの問題データがありません: " + bundleName);
                return false;
            }
            isQuestions = data.questions;
            return true;
        }
    }
}
