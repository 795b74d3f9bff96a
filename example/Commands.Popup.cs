// Typed commands that reach the organisation user input popup's calls.
using System;

public static partial class Commands
{
    /// <summary>popuperror code|nickname: shows that field's error look.</summary>
    public static void PopupError(string field)
    {
        if (field == "code") Popup().SetErrorCode();
        else if (field == "nickname") Popup().SetErrorNickname();
        else throw new ArgumentException("popuperror code|nickname");
    }

    /// <summary>popupread: prints the code and nickname the popup hands back.</summary>
    public static void PopupRead(string arg)
    {
        OrganizationUserInputPopUp popup = Popup();
        Console.WriteLine("code=\"" + popup.GetCode() + "\" nickname=\"" + popup.GetNickname() + "\"");
    }

    static OrganizationUserInputPopUp Popup()
    {
        return UnityEngine.Object.FindObjectOfType<OrganizationUserInputPopUp>() ?? throw new ArgumentException("no OrganizationUserInputPopUp");
    }
}
