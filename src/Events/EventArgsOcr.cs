/*
 * Declares the handler signature that IOcr implementations use to raise their OcrEvent.
 */
namespace DalreFen.Core.Events
{
    public delegate void OcrEventHandler(object sender, OcrEvent e);
}
