/*
 * Checks, for both account kinds, that InputLogin sizes the filter to the reference resolution,
 * adds its letterbox and shows only the matching input panel.
 */
using Project.Common;
using UnityEngine;
using Xunit;

public class InputLoginTests : EngineTest
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StartLaysTheLetterBoxAndShowsTheInputThatTheAccountKindPicks(bool isCreateGeneral)
    {
        PlayData.Instance.isCreateGeneral = isCreateGeneral;
        LoadScene("InputLogin");

        GameObject filter = GameObject.Find("uGuiCanvas/Filter");
        Assert.Equal(Scenes.ReferenceResolution, filter.GetComponent<RectTransform>().sizeDelta);
        Assert.NotNull(GameObject.Find("uGuiCanvas/Filter/LetterBox"));
        // GameObject.Find skips inactive objects, so a hidden panel also counts as absent here.
        Assert.Equal(!isCreateGeneral, GameObject.Find("uGuiCanvas/InputLogin") != null);
        Assert.Equal(isCreateGeneral, GameObject.Find("uGuiCanvas/InputLoginGeneral") != null);
    }
}
