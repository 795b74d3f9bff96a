/*
 * Builds the character-selection buttons from PlayData and keeps m_playCharacterID in step with
 * the pressed button. m_selectCharacterID and m_selectCharacterName are read by the same index, so
 * they must be the same length.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// キャラクター変更ページ。選べるキャラのボタンを並べ、押したキャラを会話相手にする
    /// </summary>
    public class CharacterChangeController : MonoBehaviour
    {
        private const string SELECTED_MARK = "● ";

        [SerializeField] private Transform m_content;

        private readonly List<RectTransform> m_buttons = new List<RectTransform>();

        /// <summary>
        /// Builds one button "Character_&lt;name&gt;" per entry of PlayData's selectable characters.
        /// </summary>
        public IEnumerator CreatePanel()
        {
            // Old buttons are destroyed first, so running CreatePanel again does not stack
            // duplicates.
            foreach (var button in m_buttons) Destroy(button.gameObject);
            m_buttons.Clear();

            var names = PlayData.Instance.m_selectCharacterName;
            var ids = PlayData.Instance.m_selectCharacterID;
            for (int i = 0; i < ids.Count; i++)
            {
                // Copying ids[i] gives each listener its own id. Capturing i would leave every
                // button with the value i has after the loop.
                int id = ids[i];
                // Buttons step down 120 units from y = 240, so the fourth button (i = 3) sits at y
                // = -120.
                var button = InterfaceButton.Make("Character_" + names[i], InterfaceRectTransformType.Center, new Vector2(0, 240 - i * 120), new Vector2(480, 100), names[i]);
                button.SetParent(m_content, false);
                button.GetComponent<Button>().onClick.AddListener(() => Select(id));
                m_buttons.Add(button);
            }
            // An id that is not in the list leaves every label unmarked.
            Select(PlayData.Instance.m_playCharacterID);
            yield break;
        }

        /// <summary>Makes the character the one to talk with and marks its button.</summary>
        private void Select(int id)
        {
            PlayData.Instance.m_playCharacterID = id;
            var names = PlayData.Instance.m_selectCharacterName;
            var ids = PlayData.Instance.m_selectCharacterID;
            for (int i = 0; i < m_buttons.Count; i++)
            {
                m_buttons[i].Find("Text").GetComponent<Text>().text = (ids[i] == id ? SELECTED_MARK : "") + names[i];
            }
        }
    }
}
