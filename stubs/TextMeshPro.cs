// Stand-in for the TextMeshPro package (TMPro): the scripts import it and use none of it.
namespace TMPro
{
    internal class Unused { }
}
