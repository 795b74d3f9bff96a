// The organisation user input popup: code and nickname fields that show an error look.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void OrganizationUserInputPopUp()
    {
        GameObject canvas = Canvas();
        var popup = Ui("OrganizationUserInputPopUp", canvas).AddComponent<global::OrganizationUserInputPopUp>();
        GameObject body = Ui("Body", popup.gameObject);
        // Index 0 is the normal look and index 1 the error look. Both fields start with index 0
        // and share this array with the popup.
        Sprite[] sprites = { new Sprite { name = "input_normal" }, new Sprite { name = "input_error" } };
        var fields = new[] { "Code", "Nickname" };
        var errors = new GameObject[2];
        // Pass 0 builds the Code field and pass 1 the Nickname field; e.g. pass 0 binds
        // "_inputCodeField" and "_inputCodeFieldImage", and errors[0] is the Code error.
        for (int i = 0; i < 2; i++)
        {
            GameObject input = Ui("Input" + fields[i], body);
            Image image = input.AddComponent<Image>();
            image.sprite = sprites[0];
            Bind(popup, "_input" + fields[i] + "Field", input.AddComponent<InputField>());
            Bind(popup, "_input" + fields[i] + "FieldImage", image);
            errors[i] = Ui("Error" + fields[i], body);
            errors[i].AddComponent<Text>().text = fields[i] == "Code" ? "コードが正しくありません" : "ニックネームを入力してください";
            // Each error text starts hidden.
            errors[i].SetActive(false);
        }
        Bind(popup, "_body", body.GetComponent<RectTransform>());
        Bind(popup, "_inputfieldSprites", sprites);
        Bind(popup, "_errorTexts", errors);
    }
}
