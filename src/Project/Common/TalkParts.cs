using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    /// <summary>
    /// 会話テキスト表示
    /// </summary>
    public class TextControl : MonoBehaviour
    {
        public void SetText(Text target, string text)
        {
            if (target != null)
            {
                target.text = text;
            }
        }
    }
}

/// <summary>
/// 選択肢制御 (the AI talk screen only looks it up)
/// </summary>
public class ChoiceControl : MonoBehaviour
{
}

namespace Project.Quest
{
    /// <summary>
    /// キャラクターの移動演出: a plain timed slide of localPosition.x.
    /// </summary>
    public class CharMoveControl : MonoBehaviour
    {
        public enum InOut
        {
            In,
            Out,
            Move,
        }

        private const float MOVE_TIME = 0.5f;
        private float m_from;
        private float m_to;
        private float m_startTime;
        private bool m_isMoving;

        public void SetMoveInfo(string name, InOut inOut, float from, float to)
        {
            Debug.Log("CharMove " + name + " " + inOut + " : " + from + " -> " + to);
            m_from = from;
            m_to = to;
            m_startTime = Time.time;
            m_isMoving = true;
        }

        /// <summary>
        /// Runs the move set last and ends with it; ends at once when no move is pending.
        /// </summary>
        public IEnumerator MoveMonitoring()
        {
            while (m_isMoving && Time.time - m_startTime < MOVE_TIME)
            {
                SetX(m_from + (m_to - m_from) * (Time.time - m_startTime) / MOVE_TIME);
                yield return null;
            }
            if (m_isMoving)
            {
                SetX(m_to);
                m_isMoving = false;
            }
        }

        private void SetX(float x)
        {
            Vector3 pos = transform.localPosition;
            transform.localPosition = new Vector3(x, pos.y, pos.z);
        }
    }

    /// <summary>
    /// クエスト終了演出: plays for a fixed time after it is created.
    /// </summary>
    public class QuestEndAnimation : MonoBehaviour
    {
        [SerializeField] private float m_playTime = 2f;
        private float m_startTime;

        private void Awake()
        {
            m_startTime = Time.time;
        }

        public bool IsPlaying()
        {
            return Time.time - m_startTime < m_playTime;
        }
    }
}
