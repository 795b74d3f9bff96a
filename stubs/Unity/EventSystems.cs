// Stand-in for the Unity engine's UnityEngine.EventSystems: UIBehaviour and EventSystem.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>The scene's input dispatcher; while it is disabled, UI input is not delivered.</summary>
    public class EventSystem : UIBehaviour
    {
    }
}
