// Stand-in for the FantomLib native dialog plugin: a type for UIManager's field; the game calls nothing on it.
namespace FantomLib
{
    public class YesNoDialogController : UnityEngine.MonoBehaviour { }
}
