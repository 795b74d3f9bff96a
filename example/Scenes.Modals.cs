// The lesson portal modals (AI conversation, return to a lesson, vocabulary), each with the
// silent-mode heads-up, and the screens they lead to that lie outside these scripts.
using System.Linq;
using Project.Common;
using Project.Home;
using UnityEngine;
using UnityEngine.UI;
using static Project.Common.WebApiManager.OrganizationLessonListResponse;

public static partial class Scenes
{
    /// <summary>The chosen lesson's modal: the vocabulary one for a LIGHTNING lesson, else the AI conversation one.</summary>
    static void PortalModal()
    {
        // LIGHTNING lessons get only the vocabulary modal: no character parts, tickets or extra
        // pages.
        if (PlayData.Instance.PlayGameInfo.isOrgCase == ContentCase.LIGHTNING)
        {
            VocabularyPortalModal();
            return;
        }
        GameObject canvas = ModalCanvas();
        // Each Bind below pairs a field name of the controller with the object built for it, so
        // the names must match the controller's fields exactly.
        var modal = Ui("AIConversationModal", canvas).AddComponent<AIConversationModalController>();
        GameObject m = modal.gameObject;
        BindCharacterParts(modal, m);
        Bind(modal, "m_micBtn", ModalButton("MicButton", m));
        Bind(modal, "m_RecoveryText", Ui("RecoveryText", m));
        // Both ticket kinds sit under the one group object.
        GameObject tickets = Ui("TicketGroup", m);
        Bind(modal, "m_ticketGroup", tickets);
        Bind(modal, "m_useRegularTicket", Ui("UseRegularTicket", tickets));
        Bind(modal, "m_useExTicket", Ui("UseExTicket", tickets));
        Text have = Ui("HaveTicket", m).AddComponent<Text>();
        have.text = "所持チケット";
        Bind(modal, "m_haveTicket", have);
        Bind(modal, "m_haveRegularTicket", TicketCounter("HaveRegularTicket", m));
        GameObject ex = TicketCounter("HaveExTicket", m);
        // The second ticket counter starts hidden, while the regular one stays shown.
        ex.SetActive(false);
        Bind(modal, "m_haveExTicket", ex);
        // The pages go on the canvas beside the modal, not inside it.
        BindModalPages(modal, canvas);
    }

    static void AIConversationReturnModal()
    {
        GameObject canvas = ModalCanvas();
        // The black filter is created first, so it lies under the modal. It carries a Button, and
        // its Image is what the controller binds.
        GameObject filter = Ui("BlackFilter", canvas);
        filter.AddComponent<Button>();
        var modal = Ui("AIConversationReturnModal", canvas).AddComponent<AIConversationRreturnModalController>();
        GameObject m = modal.gameObject;
        Bind(modal, "m_blackfilter", filter.AddComponent<Image>());
        BindCharacterParts(modal, m);
        Bind(modal, "m_micBtn", ModalButton("MicButton", m));
        Bind(modal, "m_materialInfoText", Ui("MaterialInfo", m).AddComponent<Text>());
        Bind(modal, "m_lessonInfoText", Ui("LessonInfo", m).AddComponent<Text>());
        BindModalPages(modal, canvas);
    }

    /// <summary>
    /// Also reached from PortalModal for LIGHTNING lessons. It binds its own OK and Cancel buttons
    /// but no character parts or pages, and still gets the heads-up.
    /// </summary>
    static void VocabularyPortalModal()
    {
        GameObject canvas = ModalCanvas();
        var modal = Ui("VocabularyPortalModal", canvas).AddComponent<VocabularyPortalmodalController>();
        GameObject m = modal.gameObject;
        Bind(modal, "m_questionNumText", Ui("QuestionNum", m).AddComponent<Text>());
        Bind(modal, "m_okButton", ModalButton("OkButton", m));
        Bind(modal, "m_cancelButton", ModalButton("CancelButton", m));
        BindHeads(modal, m);
    }

    /// <summary>
    /// Empty: these screens get no objects from this example.
    /// </summary>
    static void StudyHome() { }

    static void Download() { }

    static void LightningGame() { }

    /// <summary>The canvas, with the AudioSource that the heads-up's speaker test plays on.</summary>
    static GameObject ModalCanvas()
    {
        GameObject canvas = Canvas();
        canvas.AddComponent<AudioSource>();
        return canvas;
    }

    static Button ModalButton(string name, GameObject parent)
    {
        return Ui(name, parent).AddComponent<Button>();
    }

    /// <summary>A ticket mark with its count under "Count".</summary>
    static GameObject TicketCounter(string name, GameObject parent)
    {
        GameObject mark = Ui(name, parent);
        // The count Text has no binding of its own; it is reached under its mark.
        Ui("Count", mark).AddComponent<Text>();
        return mark;
    }

    /// <summary>The character icon and name, the character button, OK, Cancel and the heads-up.</summary>
    static void BindCharacterParts(MonoBehaviour modal, GameObject m)
    {
        Bind(modal, "m_characterImage", Ui("Character", m).AddComponent<Image>());
        Bind(modal, "m_characterName", Ui("CharacterName", m).AddComponent<Text>());
        // Fourteen sprites, CharacterIcon1 to CharacterIcon14, built by name in that order.
        Bind(modal, "m_CharacterList", Enumerable.Range(1, 14).Select(i => new Sprite { name = "CharacterIcon" + i }).ToArray());
        Bind(modal, "m_charaBtn", ModalButton("CharaButton", m));
        // Here OK and Cancel fill m_ok and m_cancel, while the vocabulary modal fills m_okButton
        // and m_cancelButton.
        Bind(modal, "m_ok", ModalButton("OkButton", m));
        Bind(modal, "m_cancel", ModalButton("CancelButton", m));
        BindHeads(modal, m);
    }

    /// <summary>The silent-mode heads-up: speaker test, its spinning speaker and "don't show again".</summary>
    static void BindHeads(MonoBehaviour modal, GameObject m)
    {
        var heads = Ui("SilentModeHeads", m).AddComponent<SilentModeHeadsController>();
        // The playing speaker starts hidden under the heads-up.
        GameObject playing = Ui("PlayingUI", heads.gameObject);
        playing.SetActive(false);
        Bind(heads, "_speakerTestBtn", ModalButton("SpeakerTestButton", heads.gameObject));
        Bind(heads, "_playingUI", playing);
        Bind(heads, "_playingUISprite", Ui("Speaker", playing).AddComponent<Image>());
        // Three speaker frames, SpeakerPlaying1 to SpeakerPlaying3, in that order.
        Bind(heads, "_playingUISprites", Enumerable.Range(1, 3).Select(i => new Sprite { name = "SpeakerPlaying" + i }).ToArray());
        Bind(heads, "_confirmationToggle", Ui("ConfirmationToggle", heads.gameObject).AddComponent<Toggle>());
        // The heads-up controller is given its own fields first. The modal then receives that
        // controller and its own root RectTransform.
        Bind(modal, "m_silentModeHeadsController", heads);
        Bind(modal, "m_panelRectTransform", m.GetComponent<RectTransform>());
    }

    /// <summary>The character page and the mic page, hidden until opened.</summary>
    static void BindModalPages(MonoBehaviour modal, GameObject canvas)
    {
        GameObject chara = Ui("CharacterChange", canvas);
        var change = chara.AddComponent<CharacterChangeController>();
        Bind(change, "m_content", Ui("Content", chara).transform);
        // The character page's back button is a field of the modal, while the mic page's back
        // button is a field of the page.
        Bind(modal, "m_charaBackBtn", ModalButton("BackButton", chara));
        Bind(modal, "m_characterChange", change);
        // Hidden only after its parts are built and bound.
        chara.SetActive(false);

        GameObject mic = Ui("MicSetting", canvas);
        var setting = mic.AddComponent<StudyHomeMicSetting>();
        Bind(setting, "m_autoButton", ModalButton("AutoButton", mic));
        Bind(setting, "m_pushButton", ModalButton("PushButton", mic));
        Bind(setting, "m_autoCheck", Ui("AutoCheck", mic));
        Bind(setting, "m_pushCheck", Ui("PushCheck", mic));
        Bind(setting, "m_backButton", ModalButton("BackButton", mic));
        Bind(modal, "m_micSetting", setting);
        mic.SetActive(false);
    }
}
