// The lesson list screen's part, which lies outside these scripts: the chosen lesson, read from
// lessons.json (the class's lesson list as the server would send it), set through PlayData.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Project.Common;
using static Project.Common.WebApiManager.OrganizationLessonListResponse;

public static partial class Commands
{
    /// <summary>lesson CONTENTID: chooses that lesson of lessons.json.</summary>
    public static void Lesson(string contentId)
    {
        JObject file = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "lessons.json")));
        PlayData play = PlayData.Instance;
        play.isAffiliationID = (int)file["affiliationID"];
        play.affiliationName = (string)file["affiliationName"];
        play.isTeachingMaterialsID = (int)file["teachingMaterialsID"];
        play.teachingMaterialName = (string)file["teachingMaterialName"];
        play.bookName = (string)file["bookName"];
        play.unitID = (int)file["unitID"];
        play.unitName = (string)file["unitName"];
        play.isOrganizationLessonLists = file.ToObject<LessonList>();
        ContentList content = play.isOrganizationLessonLists.contens.First(c => c.contentID == int.Parse(contentId));
        play.SetPlayGameInfoEnvision(content);
        Console.WriteLine("lesson: " + content.title);
    }
}
