/*
 * Internal enum, visible only inside its assembly, with Slide=0 and Touch=1.
 */
namespace Nore {
    internal enum NTouchType
    {
        Slide,
        Touch
    }
}
