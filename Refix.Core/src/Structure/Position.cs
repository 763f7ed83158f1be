/*
 * Where a child sits among its siblings; Normal is also the value a node resets to after each
 * visit.
 */
namespace Refix.Core.Structure
{
    public enum Position
    {
        First,
        Normal,
        Last
    }
}
