// Stand-in for the shared Office automation types: the tri-state flags the applications take.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse = 0,
        msoCTrue = 1
    }
}
