// Stand-in for the UI extensions package (UnityEngine.UI.Extensions): the scripts import it and use
// none of it.
namespace UnityEngine.UI.Extensions
{
    internal class Unused { }
}
